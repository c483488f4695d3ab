-- Exchange-trade import details (Exch_Product_Details) and custom export files (customfiles): register, procedures, sample trades.
create table if not exists Trans_ExportFiles (ExportFiles_ID serial primary key, ExportFiles_SegmentID int, ExportFiles_FileType varchar, ExportFiles_FileName varchar, ExportFiles_UserID int, ExportFiles_BatchNumber varchar, ExportFiles_FilePath varchar, ExportFiles_CreateDateTime timestamp default localtimestamp);

insert into Trans_ComExchangeTrades (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate, ComExchangeTrades_CustomerUcc, ComExchangeTrades_CustomerID, ComExchangeTrades_BranchID, ComExchangeTrades_TerminalID, ComExchangeTrades_ProductSeriesID, ComExchangeTrades_TradeNumber, ComExchangeTrades_BuySell, ComExchangeTrades_Quantity, ComExchangeTrades_UnitPrice)
select 'COM0000001', 14, current_date, u, c, b, t, p, n, s, q, r from (values
  ('C0001', 'CLI0000001', 1, 'T101', 6, 'SMP0001', 'B', 2, 2345.50), ('C0001', 'CLI0000001', 1, 'T101', 7, 'SMP0002', 'S', 5, 235.10),
  ('C0002', 'CLI0000002', 2, 'T102', 6, 'SMP0003', 'S', 1, 2346.00), ('X9001', null, null, 'T102', 7, 'SMP0004', 'B', 3, 234.90),
  ('X9002', null, null, 'T103', 6, 'SMP0005', 'B', 1, 2344.75)) v(u, c, b, t, p, n, s, q, r)
where not exists (select 1 from Trans_ComExchangeTrades where ComExchangeTrades_TradeNumber like 'SMP%');

create or replace function ComExchangeTrades_ImportDetails(companyid varchar, segment int) returns setof refcursor language plpgsql as $$
declare
  d timestamp := (select coalesce(max(ComExchangeTrades_TradeDate), current_date) from Trans_ComExchangeTrades where ComExchangeTrades_CompanyID = companyid and ComExchangeTrades_Segment = segment);
  c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor; c5 refcursor; c6 refcursor;
begin
  open c0 for select count(*) as "Trades" from Trans_ComExchangeTrades where (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate) = (companyid, segment, d);
  open c1 for select count(*) as "TradesWithoutClient" from Trans_ComExchangeTrades where (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate) = (companyid, segment, d) and ComExchangeTrades_CustomerID is null;
  open c2 for select count(*) as "TradesWithoutBranch" from Trans_ComExchangeTrades where (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate) = (companyid, segment, d) and ComExchangeTrades_BranchID is null;
  open c3 for select count(*) as "TradesWithoutProduct" from Trans_ComExchangeTrades where (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate) = (companyid, segment, d) and not exists (select 1 from Master_Equity where Equity_SeriesID = ComExchangeTrades_ProductSeriesID);
  open c4 for select d as "TradeDate";
  open c5 for select distinct ComExchangeTrades_TerminalID as "ComExchangeTrades_TerminalID" from Trans_ComExchangeTrades where (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate) = (companyid, segment, d) order by 1;
  open c6 for select distinct ComExchangeTrades_CustomerUcc as "ComExchangeTrades_CustomerUcc" from Trans_ComExchangeTrades where (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_TradeDate) = (companyid, segment, d) order by 1;
  return next c0; return next c1; return next c2; return next c3; return next c4; return next c5; return next c6;
end $$;

create or replace function customfiles_trades(companyid varchar, segment int, fromdate timestamp, todate timestamp, clients text)
returns table (TradeDate timestamp, TradeNumber varchar, Ucc varchar, ClientID varchar, Symbol varchar, BuySell varchar, Quantity numeric, Price numeric) language sql as $$
  select * from (
    select ExchangeTrades_TradeDate, ExchangeTrades_TradeNumber, ExchangeTrades_CustomerUcc, coalesce(CustomerTrades_CustomerID, ExchangeTrades_CustomerID), Equity_TickerSymbol, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_UnitPrice
    from Trans_ExchangeTrades left join Trans_CustomerTrades on CustomerTrades_ExchangeTradesID = ExchangeTrades_ID left join Master_Equity on Equity_SeriesID = ExchangeTrades_ProductSeriesID where ExchangeTrades_CompanyID = companyid and ExchangeTrades_Segment = segment
    union all
    select ComExchangeTrades_TradeDate, ComExchangeTrades_TradeNumber, ComExchangeTrades_CustomerUcc, ComExchangeTrades_CustomerID, Equity_TickerSymbol, ComExchangeTrades_BuySell, ComExchangeTrades_Quantity, ComExchangeTrades_UnitPrice
    from Trans_ComExchangeTrades left join Master_Equity on Equity_SeriesID = ComExchangeTrades_ProductSeriesID where ComExchangeTrades_CompanyID = companyid and ComExchangeTrades_Segment = segment) t(d, n, u, c, s, b, q, p)
  where d >= fromdate::date and d < todate::date + 1 and (clients = '' or c = any(string_to_array(replace(clients, '''', ''), ',')))
$$;

create or replace function Customfiles(companyid varchar, segment int, fromdate timestamp, todate timestamp, clients text, MasterSegment varchar, filetype varchar) returns setof refcursor language plpgsql as $$
declare c0 refcursor; c1 refcursor; c2 refcursor;
begin
  open c0 for select to_char(TradeDate, 'DD-MM-YYYY'), coalesce(TradeNumber, ''), coalesce(Ucc, ''), coalesce(ClientID, ''), coalesce(Symbol, ''), coalesce(BuySell, ''), coalesce(Quantity, 0), coalesce(Price, 0)
    from customfiles_trades(companyid, segment, fromdate, todate, clients) order by TradeDate, TradeNumber;
  open c1 for select 'TOTAL', count(*), coalesce(sum(Quantity), 0), coalesce(sum(Quantity * Price), 0) from customfiles_trades(companyid, segment, fromdate, todate, clients);
  open c2 for select filetype as file1, to_char(fromdate, 'DDMMYYYY') as "FROMDATE", to_char(todate, 'DDMMYYYY') as "TODATE", s.seg_name as "SEGMENTNAME"
    from Tbl_Master_CompanyExchange e join tbl_master_segment s on s.seg_id = e.exch_segId where e.exch_internalId = segment;
  return next c0; return next c1; return next c2;
end $$;

create or replace function sp_Insert_ExportFiles(segid int, file_type varchar, file_name varchar, userid varchar, batch_number varchar, file_path varchar) returns void language sql as $$
  insert into Trans_ExportFiles (ExportFiles_SegmentID, ExportFiles_FileType, ExportFiles_FileName, ExportFiles_UserID, ExportFiles_BatchNumber, ExportFiles_FilePath)
  values (segid, file_type, file_name, userid::int, batch_number, file_path)
$$;
