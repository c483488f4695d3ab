-- Jobs 1-4: demat positions and stocks rebuild (RebuildCommCurrency) and the CDSL BP/CM, NSDL ISIN and NSE CD market statistics imports.
create table if not exists Trans_DematTransactions (DematTransactions_ID serial primary key, DematTransactions_CompanyID varchar, DematTransactions_FinYear varchar, DematTransactions_SegmentID int, DematTransactions_CustomerID varchar, DematTransactions_AccountID varchar, DematTransactions_ProductSeriesID int, DematTransactions_Date date, DematTransactions_Quantity numeric);
create table if not exists Trans_DematPositions (DematPositions_CompanyID varchar, DematPositions_FinYear varchar, DematPositions_SegmentID int, DematPositions_CustomerID varchar, DematPositions_ProductSeriesID int, DematPositions_Quantity numeric, DematPositions_CreateUser int, DematPositions_CreateDateTime timestamp);
create table if not exists Trans_DematStocks (DematStocks_CompanyID varchar, DematStocks_FinYear varchar, DematStocks_SegmentID int, DematStocks_AccountID varchar, DematStocks_ProductSeriesID int, DematStocks_Quantity numeric, DematStocks_CreateUser int, DematStocks_CreateDateTime timestamp);
create table if not exists Master_CdslBP (CdslBP_ID varchar primary key, CdslBP_Role varchar, CdslBP_Name varchar, CdslBP_City varchar, CdslBP_ModifyUser int, CdslBP_ModifyDateTime timestamp);
create table if not exists Master_CdslCM (CdslCM_BPID varchar primary key, CdslCM_CCID varchar, CdslCM_Exchange varchar, CdslCM_CMID varchar, CdslCM_Name varchar, CdslCM_ModifyUser int, CdslCM_ModifyDateTime timestamp);
create table if not exists Master_NsdlISIN (NsdlISIN_ISIN varchar(12) primary key, NsdlISIN_Name varchar, NsdlISIN_SecurityType varchar, NsdlISIN_Status varchar, NsdlISIN_FaceValue numeric, NsdlISIN_Issuer varchar, NsdlISIN_Commodity boolean, NsdlISIN_CreateUser int, NsdlISIN_CreateDateTime timestamp, NsdlISIN_ModifyUser int, NsdlISIN_ModifyDateTime timestamp);
create table if not exists Trans_NSECDMarketStats (MarketStats_CompanyID varchar, MarketStats_SegmentID int, MarketStats_Date date, MarketStats_Instrument varchar, MarketStats_Symbol varchar, MarketStats_ExpiryDate date, MarketStats_StrikePrice numeric, MarketStats_OptionType varchar, MarketStats_Open numeric, MarketStats_High numeric, MarketStats_Low numeric, MarketStats_Close numeric, MarketStats_SettlementPrice numeric, MarketStats_Contracts bigint, MarketStats_TradedValue numeric, MarketStats_OpenInterest bigint, MarketStats_ModifyUser int, MarketStats_ModifyDateTime timestamp);

insert into Trans_DematTransactions (DematTransactions_CompanyID, DematTransactions_FinYear, DematTransactions_SegmentID, DematTransactions_CustomerID, DematTransactions_AccountID, DematTransactions_ProductSeriesID, DematTransactions_Date, DematTransactions_Quantity)
select 'COM0000001', y || '-' || (y::int + 1), s, c, a, p, current_date, q from (select extract(year from current_date - interval '3 months')::int::text y) f, (values
  (13, 'CLI0000001', '12000001', 5, 1000), (13, 'CLI0000001', '12000001', 5, -400), (13, 'CLI0000002', '12000001', 5, 250), (14, 'CLI0000003', 'IN300001', 6, 10)) v(s, c, a, p, q)
where not exists (select 1 from Trans_DematTransactions where DematTransactions_CustomerID = 'CLI0000001');

create or replace function import_fields(path text, sep text, cnt int, what text, skip int default 0) returns table (ln bigint, f text[]) language plpgsql as $$
begin
  for ln, f in select t.n, regexp_split_to_array(trim(t.l), '\s*' || sep || '\s*') from regexp_split_to_table(replace(pg_read_file(path), chr(65279), ''), '\r?\n') with ordinality t(l, n)
      where t.n > skip and trim(t.l) <> '' order by t.n loop
    if cardinality(f) <> cnt then raise exception 'Line % is not a % line (% fields expected, % found)', ln, what, cnt, cardinality(f); end if;
    return next;
  end loop;
  if ln is null then raise exception 'The file has no % lines', what; end if;
end $$;

create or replace function Processing_RebuildCommCurrency(createUser varchar, finyear varchar, compid varchar) returns void language plpgsql as $$
declare r record;
begin
  delete from Trans_DematPositions where DematPositions_CompanyID = compid and DematPositions_FinYear = finyear;
  delete from Trans_DematStocks where DematStocks_CompanyID = compid and DematStocks_FinYear = finyear;
  insert into Trans_DematPositions select compid, finyear, DematTransactions_SegmentID, DematTransactions_CustomerID, DematTransactions_ProductSeriesID, sum(DematTransactions_Quantity), createUser::int, localtimestamp
    from Trans_DematTransactions where DematTransactions_CompanyID = compid and DematTransactions_FinYear = finyear group by 3, 4, 5 having sum(DematTransactions_Quantity) <> 0;
  insert into Trans_DematStocks select compid, finyear, DematTransactions_SegmentID, DematTransactions_AccountID, DematTransactions_ProductSeriesID, sum(DematTransactions_Quantity), createUser::int, localtimestamp
    from Trans_DematTransactions where DematTransactions_CompanyID = compid and DematTransactions_FinYear = finyear group by 3, 4, 5 having sum(DematTransactions_Quantity) <> 0;
  select * into r from Trans_DematPositions where DematPositions_CompanyID = compid and DematPositions_FinYear = finyear and DematPositions_Quantity < 0 limit 1;
  if found then raise exception 'Client % delivered more of product % than it holds (%)', r.DematPositions_CustomerID, r.DematPositions_ProductSeriesID, r.DematPositions_Quantity; end if;
end $$;

-- CDSL BP list file, one BP a line, fields separated by ~ (the page turns them into |): BP ID~BP role~Name~City
create or replace function SP_Import_CdslBPList(FilePath varchar, Module varchar, ModifyUser varchar) returns void language sql as $$
  insert into Master_CdslBP select distinct on (f[1]) f[1], f[2], f[3], f[4], ModifyUser::int, localtimestamp from import_fields(FilePath, '\|', 4, 'CDSL BP list') order by f[1], ln desc
  on conflict (CdslBP_ID) do update set CdslBP_Role = excluded.CdslBP_Role, CdslBP_Name = excluded.CdslBP_Name, CdslBP_City = excluded.CdslBP_City, CdslBP_ModifyUser = excluded.CdslBP_ModifyUser, CdslBP_ModifyDateTime = excluded.CdslBP_ModifyDateTime
$$;

-- CDSL clearing-member file, one CM a line, fields separated by ~ (the page turns them into |): CM BP ID~CC ID~Exchange~CM ID (its code at the exchange)~Name
create or replace function SP_Import_CDSLCM(FilePath varchar, Module varchar, ModifyUser varchar) returns void language sql as $$
  insert into Master_CdslCM select distinct on (f[1]) f[1], f[2], f[3], f[4], f[5], ModifyUser::int, localtimestamp from import_fields(FilePath, '\|', 5, 'CDSL CM list') order by f[1], ln desc
  on conflict (CdslCM_BPID) do update set CdslCM_CCID = excluded.CdslCM_CCID, CdslCM_Exchange = excluded.CdslCM_Exchange, CdslCM_CMID = excluded.CdslCM_CMID, CdslCM_Name = excluded.CdslCM_Name, CdslCM_ModifyUser = excluded.CdslCM_ModifyUser, CdslCM_ModifyDateTime = excluded.CdslCM_ModifyDateTime
$$;

-- NSDL ISIN master file, one ISIN a line, fields separated by ~:
--   version 1: ISIN~Security name~Security type~Status
--   version 2: ISIN~Security name~Security type~Status~Face value~Issuer name
create or replace function sp_Import_NsdlISIN1(file_path varchar, userid varchar, create_modify_datetime varchar, commodity varchar, version varchar) returns text language plpgsql as $$
declare bad text;
begin
  if version not in ('1', '2') then return format('Unknown version %s', version); end if;
  select f[1] into bad from import_fields(file_path, '~', case version when '1' then 4 else 6 end, 'version ' || version || ' NSDL ISIN') where f[1] !~ '^[A-Z]{2}[A-Z0-9]{9}[0-9]$' limit 1;
  if found then return format('%s is not an ISIN', bad); end if;
  insert into Master_NsdlISIN select distinct on (f[1]) f[1], f[2], f[3], f[4], nullif(f[5], '')::numeric, f[6], upper(commodity) = 'TRUE', userid::int, create_modify_datetime::timestamp
    from import_fields(file_path, '~', case version when '1' then 4 else 6 end, 'NSDL ISIN') order by f[1], ln desc
  on conflict (NsdlISIN_ISIN) do update set NsdlISIN_Name = excluded.NsdlISIN_Name, NsdlISIN_SecurityType = excluded.NsdlISIN_SecurityType, NsdlISIN_Status = excluded.NsdlISIN_Status,
    NsdlISIN_FaceValue = coalesce(excluded.NsdlISIN_FaceValue, Master_NsdlISIN.NsdlISIN_FaceValue), NsdlISIN_Issuer = coalesce(excluded.NsdlISIN_Issuer, Master_NsdlISIN.NsdlISIN_Issuer), NsdlISIN_Commodity = excluded.NsdlISIN_Commodity,
    NsdlISIN_ModifyUser = excluded.NsdlISIN_CreateUser, NsdlISIN_ModifyDateTime = excluded.NsdlISIN_CreateDateTime;
  return 'Successful';
exception when others then
  return sqlerrm;
end $$;

-- NSE currency-derivatives market statistics file, comma separated, a heading line, then one contract a line:
--   Date (dd-Mon-yyyy),Instrument,Symbol,Expiry date (dd-Mon-yyyy),Strike price,Option type,Open,High,Low,Close,Settlement price,Contracts,Traded value,Open interest
-- Strike price and option type are empty for futures. The dates in the file replace what the company and segment had for them.
create or replace function Import_NSECD_SD0n(COMPANY_ID varchar, SegmentId int, ModifyUser int, FilePath varchar) returns void language sql as $$
  delete from Trans_NSECDMarketStats where MarketStats_CompanyID = COMPANY_ID and MarketStats_SegmentID = SegmentId
    and MarketStats_Date in (select f[1]::date from import_fields(FilePath, ',', 14, 'NSE CD market statistics', 1));
  insert into Trans_NSECDMarketStats select COMPANY_ID, SegmentId, f[1]::date, f[2], f[3], f[4]::date, nullif(f[5], '')::numeric, nullif(f[6], ''), f[7]::numeric, f[8]::numeric, f[9]::numeric,
    f[10]::numeric, f[11]::numeric, f[12]::bigint, f[13]::numeric, f[14]::bigint, ModifyUser, localtimestamp from import_fields(FilePath, ',', 14, 'NSE CD market statistics', 1);
$$;
