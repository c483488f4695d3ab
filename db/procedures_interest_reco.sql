-- Jobs 5-6: custom interest JV import (Closingrateiframe) and Orbis NSE F&O trade reconciliation (Reco_OrbisTrades).
-- Import_CustomInterest file (Documents/Sample_Interest.csv): a header line, then Date (dd-mm-yyyy),ClientCode (UCC),Debit,Credit,Narration.
--   G: one voucher a row (client line and contra Interest line); D: deletes the vouchers a G of the same file name made.
-- Import_Orbis_NSEFO file: a header line, then TradeDate (dd-mm-yyyy),ClientCode (UCC),InstrumentType,Symbol,BuySell (B/S),Quantity,Price.
create table if not exists Trans_JournalVoucher (JournalVoucher_ID serial primary key, JournalVoucher_VoucherNumber varchar, JournalVoucher_CompanyID varchar, JournalVoucher_SegmentID int, JournalVoucher_Currency int, JournalVoucher_TransactionDate date, JournalVoucher_MainAccount varchar, JournalVoucher_SubAccountID varchar, JournalVoucher_AmountDr numeric(24,2), JournalVoucher_AmountCr numeric(24,2), JournalVoucher_Narration varchar, JournalVoucher_SourceFile varchar, JournalVoucher_CreateUser int, JournalVoucher_CreateDateTime timestamp);
create sequence if not exists JournalVoucher_Number;

create or replace function Import_CustomInterest(FilePath varchar, SegmentId int, COMPANY_ID varchar, CreateUser int, Currency int, GenType varchar) returns setof refcursor language plpgsql as $$
declare
  src varchar := regexp_replace(FilePath, '^.*/', '');
  r record; d date; ndr numeric; ncr numeric; cid varchar; cname varchar; jv varchar; st varchar; c1 refcursor; c2 refcursor;
begin
  create temp table if not exists interest_result (vno varchar, vdate varchar, client varchar, narration varchar, dr numeric(24,2), cr numeric(24,2), status varchar) on commit drop;
  delete from interest_result;
  if GenType = 'D' then
    insert into interest_result select JournalVoucher_VoucherNumber, to_char(JournalVoucher_TransactionDate, 'DD-MM-YYYY'), cnt_ucc || ' - ' || concat_ws(' ', cnt_firstName, nullif(cnt_middleName, ''), nullif(cnt_lastName, '')),
        JournalVoucher_Narration, JournalVoucher_AmountDr, JournalVoucher_AmountCr, 'Deleted'
      from Trans_JournalVoucher left join tbl_master_contact on cnt_internalId = JournalVoucher_SubAccountID
      where JournalVoucher_SourceFile = src and JournalVoucher_CompanyID = COMPANY_ID and JournalVoucher_SegmentID = SegmentId and JournalVoucher_Currency = Currency and JournalVoucher_MainAccount = 'Clients'
      order by JournalVoucher_ID;
    delete from Trans_JournalVoucher where JournalVoucher_VoucherNumber in (select vno from interest_result);
  else
    for r in select f from regexp_split_to_table(pg_read_file(FilePath), '\r?\n') with ordinality t(l, n), regexp_split_to_array(trim(l), '\s*,\s*') f where n > 1 and trim(l) <> '' order by n loop
      begin d := case when r.f[1] ~ '^\d{1,2}-\d{1,2}-\d{4}$' then to_date(r.f[1], 'DD-MM-YYYY') end; exception when others then d := null; end;
      ndr := case when coalesce(r.f[3], '') = '' then 0 when r.f[3] ~ '^\d+(\.\d+)?$' then r.f[3]::numeric end;
      ncr := case when coalesce(r.f[4], '') = '' then 0 when r.f[4] ~ '^\d+(\.\d+)?$' then r.f[4]::numeric end;
      select cnt_internalId, cnt_ucc || ' - ' || concat_ws(' ', cnt_firstName, nullif(cnt_middleName, ''), nullif(cnt_lastName, '')) into cid, cname from tbl_master_contact where cnt_ucc = r.f[2] limit 1;
      jv := null;
      st := case when d is null then 'Invalid date' when cid is null then 'Client not found'
        when ndr is null or ncr is null or (ndr > 0) = (ncr > 0) then 'Give either a debit or a credit amount' else 'Generated' end;
      if st = 'Generated' then
        jv := 'IJV' || lpad(nextval('JournalVoucher_Number')::text, 7, '0');
        insert into Trans_JournalVoucher (JournalVoucher_VoucherNumber, JournalVoucher_CompanyID, JournalVoucher_SegmentID, JournalVoucher_Currency, JournalVoucher_TransactionDate, JournalVoucher_MainAccount, JournalVoucher_SubAccountID, JournalVoucher_AmountDr, JournalVoucher_AmountCr, JournalVoucher_Narration, JournalVoucher_SourceFile, JournalVoucher_CreateUser, JournalVoucher_CreateDateTime)
          select jv, COMPANY_ID, SegmentId, Currency, d, a, s, x, y, array_to_string(r.f[5:], ', '), src, CreateUser, localtimestamp from (values ('Clients', cid, ndr, ncr), ('Interest', null, ncr, ndr)) v(a, s, x, y);
      end if;
      insert into interest_result values (jv, r.f[1], coalesce(cname, r.f[2]), array_to_string(r.f[5:], ', '), ndr, ncr, st);
    end loop;
  end if;
  open c1 for select case when GenType = 'D' then format('%s interest voucher(s) deleted', count(*))
      else format('%s interest voucher(s) generated, %s row(s) rejected', count(*) filter (where status = 'Generated'), count(*) filter (where status <> 'Generated')) end
    from interest_result having count(*) > 0;
  return next c1;
  open c2 for select vno "Voucher No", vdate "Date", client "Client", narration "Narration", dr "Debit", cr "Credit", status "Status" from interest_result;
  return next c2;
end $$;

create or replace function Import_Orbis_NSEFO(FilePath varchar, ModifyUser varchar, ExcSegmt varchar, CompanyID varchar) returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
  create temp table if not exists orbis_trades (tdate date, ucc varchar, instrument varchar, bs varchar, qty numeric, price numeric) on commit drop;
  delete from orbis_trades;
  begin
    insert into orbis_trades select to_date(f[1], 'DD-MM-YYYY'), f[2], upper(f[3] || ' ' || f[4]), upper(left(f[5], 1)), f[6]::numeric, f[7]::numeric
      from regexp_split_to_table(pg_read_file(FilePath), '\r?\n') with ordinality t(l, n), regexp_split_to_array(trim(l), '\s*,\s*') f where n > 1 and trim(l) <> '';
  exception when others then
    raise exception 'Not an Orbis NSE FO trade file (%)', sqlerrm;
  end;
  open c for
    with o as (select tdate, ucc, instrument, sum(qty) filter (where bs = 'B') obq, sum(qty * price) filter (where bs = 'B') obv, sum(qty) filter (where bs = 'S') osq, sum(qty * price) filter (where bs = 'S') osv
        from orbis_trades group by 1, 2, 3),
      b as (select ExchangeTrades_TradeDate::date tdate, ExchangeTrades_CustomerUcc ucc, upper(Equity_FOIdentifier || ' ' || Equity_TickerSymbol) instrument,
          sum(ExchangeTrades_Quantity) filter (where ExchangeTrades_BuySell = 'B') bbq, sum(ExchangeTrades_Quantity * ExchangeTrades_UnitPrice) filter (where ExchangeTrades_BuySell = 'B') bbv,
          sum(ExchangeTrades_Quantity) filter (where ExchangeTrades_BuySell = 'S') bsq, sum(ExchangeTrades_Quantity * ExchangeTrades_UnitPrice) filter (where ExchangeTrades_BuySell = 'S') bsv
        from Trans_ExchangeTrades left join Master_Equity on Equity_SeriesID = ExchangeTrades_ProductSeriesID
        where ExchangeTrades_CompanyID = CompanyID and ExchangeTrades_Segment = ExcSegmt::int and ExchangeTrades_TradeDate::date in (select tdate from orbis_trades) group by 1, 2, 3),
      j as (select tdate, ucc, instrument, coalesce(obq, 0) obq, coalesce(obv, 0) obv, coalesce(osq, 0) osq, coalesce(osv, 0) osv, coalesce(bbq, 0) bbq, coalesce(bbv, 0) bbv, coalesce(bsq, 0) bsq, coalesce(bsv, 0) bsv
        from o full join b using (tdate, ucc, instrument))
    select to_char(tdate, 'DD-MM-YYYY') "Trade Date", ucc "Client Code", (select concat_ws(' ', cnt_firstName, nullif(cnt_middleName, ''), nullif(cnt_lastName, '')) from tbl_master_contact where cnt_ucc = ucc limit 1) "Client Name",
      instrument "Instrument", obq::bigint "Orbis Buy Qty", round(obv, 2) "Orbis Buy Value", osq::bigint "Orbis Sell Qty", round(osv, 2) "Orbis Sell Value",
      bbq::bigint "BO Buy Qty", round(bbv, 2) "BO Buy Value", bsq::bigint "BO Sell Qty", round(bsv, 2) "BO Sell Value",
      (obq - osq - bbq + bsq)::bigint "Diff Net Qty", round(obv - osv - bbv + bsv, 2) "Diff Net Value"
    from j where (obq, obv, osq, osv) <> (bbq, bbv, bsq, bsv) order by tdate, ucc, instrument;
  return next c;
end $$;
