-- Change of client trades (changeclienttradesNSE): change log, sample trades, procedures.
create table if not exists Trans_TradeChangeLog (TradeChangeLog_ID serial primary key, TradeChangeLog_CustomerTradesID int, TradeChangeLog_FromClient varchar, TradeChangeLog_ToClient varchar,
  TradeChangeLog_RptToExchange boolean, TradeChangeLog_CreateUser int, TradeChangeLog_CreateDateTime timestamp default localtimestamp);

with s as (select e.exch_internalId seg, e.exch_exchangeSegmentId xs, m.Settlements_Number n, m.Settlements_TypeSuffix t, m.Settlements_StartDateTime::date d
    from Tbl_Master_CompanyExchange e join Master_Settlements m on m.Settlements_ExchangeSegmentID = e.exch_exchangeSegmentId where e.exch_internalId in (11, 12)),
  x as (insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType, ExchangeTrades_TradeDate, ExchangeTrades_TradeEntryTime,
      ExchangeTrades_CustomerUcc, ExchangeTrades_CustomerID, ExchangeTrades_BranchID, ExchangeTrades_ProductSeriesID, ExchangeTrades_OrderNumber, ExchangeTrades_TradeNumber, ExchangeTrades_TerminalID, ExchangeTrades_CTCLID,
      ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_UnitPrice)
    select 'COM0000001', s.seg, s.n, s.t, s.d, s.d + v.tm::time, v.ucc, v.cli, 1, v.p, v.o, 'TC' || s.xs || v.k, v.term, v.ctcl, v.bs, v.q, v.r
    from s join (values
      (1, 1, '09:31:10', 'C0001', 'CLI0000001', 1, 'O1001', 'T11', '111111111111001', 'B', 100, 2500.50), (1, 2, '09:45:00', 'C0001', 'CLI0000001', 1, 'O1002', 'T11', '111111111111001', 'S', 40, 2512.00),
      (1, 3, '11:02:30', 'C0001', 'CLI0000001', 2, 'O1003', 'T12', '111111111111002', 'B', 25, 1510.25), (1, 4, '14:20:00', '10001', 'CLI0000001', 2, 'O1004', 'T12', '111111111111002', 'S', 10, 1522.00),
      (1, 5, '10:05:00', 'C0002', 'CLI0000002', 1, 'O1005', 'T11', '111111111111001', 'B', 60, 2505.00), (1, 6, '10:10:00', 'C0003', 'CLI0000003', 2, 'O1006', 'T13', '111111111111003', 'B', 5, 1500.00),
      (2, 1, '09:20:00', 'C0001', 'CLI0000001', 3, 'O2001', 'T21', '111111111112001', 'B', 250, 2520.00), (2, 2, '09:50:00', 'C0001', 'CLI0000001', 4, 'O2002', 'T21', '111111111112001', 'S', 75, 22010.50),
      (2, 3, '13:15:00', 'C0001', 'CLI0000001', 3, 'O2003', 'T22', '111111111112002', 'S', 250, 2531.00), (2, 4, '10:30:00', 'C0002', 'CLI0000002', 4, 'O2004', 'T21', '111111111112001', 'B', 50, 22000.00)
    ) v(xs, k, tm, ucc, cli, p, o, term, ctcl, bs, q, r) on v.xs = s.xs
    where not exists (select 1 from Trans_ExchangeTrades where ExchangeTrades_TradeNumber like 'TC%')
    returning ExchangeTrades_ID, ExchangeTrades_CustomerID, ExchangeTrades_CustomerUcc)
insert into Trans_CustomerTrades (CustomerTrades_ExchangeTradesID, CustomerTrades_CustomerID, CustomerTrades_ContractNoteNumber)
select ExchangeTrades_ID, ExchangeTrades_CustomerID, case when ExchangeTrades_CustomerUcc = 'C0003' then 'CN0000001' end from x;

create or replace function tradechange_list(v text) returns text[] language sql immutable as $$
  select case when upper(trim(v)) = 'ALL' then null else array(select trim(both ''' ' from i) from unnest(string_to_array(v, ',')) i) end
$$;

create or replace function tradechange_range(v text) returns text[] language sql immutable as $$
  select array(select replace(m, '''''', '''') from unnest(regexp_match(v, $r$BETWEEN\s*'((?:[^']|'')*)'\s*AND\s*'((?:[^']|'')*)'$r$, 'i')) m)
$$;

create or replace function TradeChangeNSEBSEDISPLAY(date timestamp, clientsid text, segment int, companyid text, instruments text, orderno text, terminalid text, ctclid text, "time" text,
  settno text, setttype text, mastersegment text, tradetype text, actype text, actypecli text, mktprice text, sortorder text, trantype text) returns setof refcursor language plpgsql as $$
declare
  c refcursor;
  ins text[] := string_to_array(instruments, '~');
  tm text[] := tradechange_range("time");
  pr text[] := case when upper(trim(mktprice)) = 'ALL' then null else tradechange_range(mktprice) end;
  pro text := (select exch_TMCode from Tbl_Master_CompanyExchange where exch_internalId = segment);
begin
  open c for
    with t as (select ct.CustomerTrades_ID cid, e.ExchangeTrades_ID eid, e.ExchangeTrades_ProductSeriesID pid, concat_ws(' ', q.Equity_TickerSymbol, q.Equity_Series) ins,
        e.ExchangeTrades_OrderNumber ord, e.ExchangeTrades_TradeNumber trd, to_char(e.ExchangeTrades_TradeEntryTime, 'HH24:MI:SS') tt, e.ExchangeTrades_TerminalID term, e.ExchangeTrades_CTCLID ctcl,
        e.ExchangeTrades_BuySell bs, e.ExchangeTrades_CustomerUcc ucc, e.ExchangeTrades_Quantity qty, e.ExchangeTrades_UnitPrice price, ct.CustomerTrades_ContractNoteNumber cn
      from Trans_CustomerTrades ct join Trans_ExchangeTrades e on e.ExchangeTrades_ID = ct.CustomerTrades_ExchangeTradesID left join Master_Equity q on q.Equity_SeriesID = e.ExchangeTrades_ProductSeriesID
      where ct.CustomerTrades_CustomerID = clientsid and e.ExchangeTrades_CompanyID = companyid and e.ExchangeTrades_Segment = segment and e.ExchangeTrades_TradeDate::date = $1::date
        and e.ExchangeTrades_SettlementNumber = settno and e.ExchangeTrades_SettlementType = setttype
        and (tradechange_list(ins[1]) is null or e.ExchangeTrades_ProductSeriesID::text = any(tradechange_list(ins[1])))
        and (coalesce(ins[2], '') = '' or q.Equity_FOIdentifier = any(tradechange_list(ins[2])))
        and (tradechange_list(orderno) is null or e.ExchangeTrades_OrderNumber = any(tradechange_list(orderno)))
        and (tradechange_list(terminalid) is null or e.ExchangeTrades_TerminalID = any(tradechange_list(terminalid)))
        and (tradechange_list(ctclid) is null or e.ExchangeTrades_CTCLID = any(tradechange_list(ctclid)))
        and (tradechange_list(actypecli) is null or e.ExchangeTrades_CustomerUcc = any(tradechange_list(actypecli)))
        and (cardinality(tm) < 2 or to_char(e.ExchangeTrades_TradeEntryTime, 'HH24:MI:SS') between tm[1] and tm[2] or e.ExchangeTrades_TradeEntryTime is null)
        and (pr is null or e.ExchangeTrades_UnitPrice between pr[1]::numeric and pr[2]::numeric)
        and (tradetype not in ('1', '2') or e.ExchangeTrades_BuySell = case tradetype when '1' then 'B' else 'S' end)
        and (actype not in ('1', '2') or (e.ExchangeTrades_CustomerUcc is not distinct from pro) = (actype = '2')))
    select case when t.cid is null then 2 when bool_or(t.cn is not null) over () then 3 else 1 end status, t.cid "CustTransactionID", t.eid "ExchangeTradesID", t.pid "PRODUCTID",
      t.ins instrument, t.ord orderno, t.trd tradeno, t.tt "TRADETIME", t.term "Terminalid", t.ctcl "CTCLID", t.bs flag, t.ucc actype, t.qty "PriceQuantityDISPLAY", t.price "PriceDISPLAY"
    from (values (1)) one(x) left join t on true
    order by case sortorder when '2nd' then t.ord when '3rd' then t.tt else t.ins end, t.tt, t.trd;
  return next c;
end $$;

create or replace function TRADECHANGE(tablereport text, date timestamp, segment int, companyid text, createuser int, rpttoexchange text, settno text, setttype text, fromclient text, toclient text)
returns integer language plpgsql as $$
declare n int;
begin
  with x as (select * from xmltable('/NewDataSet/Table' passing (tablereport::xml) columns cid int path 'CustTransactionID', eid int path 'ExchangeTradesID')),
    u as (update Trans_CustomerTrades ct set CustomerTrades_CustomerID = toclient from x, Trans_ExchangeTrades e
      where ct.CustomerTrades_ID = x.cid and ct.CustomerTrades_ExchangeTradesID = x.eid and e.ExchangeTrades_ID = x.eid and ct.CustomerTrades_CustomerID = fromclient and ct.CustomerTrades_ContractNoteNumber is null
        and e.ExchangeTrades_CompanyID = companyid and e.ExchangeTrades_Segment = segment and e.ExchangeTrades_TradeDate::date = $2::date and e.ExchangeTrades_SettlementNumber = settno and e.ExchangeTrades_SettlementType = setttype
      returning ct.CustomerTrades_ID)
  insert into Trans_TradeChangeLog (TradeChangeLog_CustomerTradesID, TradeChangeLog_FromClient, TradeChangeLog_ToClient, TradeChangeLog_RptToExchange, TradeChangeLog_CreateUser)
  select CustomerTrades_ID, fromclient, toclient, rpttoexchange = 'CHK', createuser from u;
  get diagnostics n = row_count;
  return n;
end $$;
