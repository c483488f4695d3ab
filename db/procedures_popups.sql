-- Popups (jobs 7, 10, 14): FX rate update and special DP account insert, and one sample row each for a person to edit.
create or replace function fetchupdel_fxrate(querytype text, search_dateentrytype text, search_entrydate text, search_fromdate text, search_todate text,
  search_currencytype text, search_fromcurrency text, search_tocurrency text, update_ratedate timestamp, update_fromcurrency int, update_tocurrency int,
  update_modifyuser int, update_modifydatetime timestamp, update_rate numeric, delete_ratedate timestamp, delete_fromcurrency int, delete_tocurrency int,
  delete_deleteuser int, delete_deletedatetime timestamp, mastersegment text) returns void language sql as $$
  update trans_fxrate set fxrate_rate = update_rate, fxrate_modifyuser = update_modifyuser, fxrate_modifydatetime = update_modifydatetime
  where querytype = 'E' and fxrate_exchange = mastersegment::int and fxrate_date = update_ratedate
    and fxrate_fromcurrency = update_fromcurrency and fxrate_tocurrency = update_tocurrency
$$;

create or replace function dpaccountinsert(specialdpaccount_dpid varchar, specialdpaccount_dpname varchar, specialdpaccount_accountid varchar,
  specialdpaccount_accountname varchar, specialdpaccount_cmbpid varchar, specialdpaccount_cmcode varchar, specialdpaccount_tmcode varchar,
  specialdpaccount_groupcode varchar, specialdpaccount_createuser int, specialdpaccount_createdatetime timestamp, specialdpaccount_modifyuser varchar,
  specialdpaccount_segmentid int default null, out result varchar) language plpgsql as $$
begin
  if exists (select 1 from master_specialdpaccount a where a.specialdpaccount_dpid = dpaccountinsert.specialdpaccount_dpid
      and a.specialdpaccount_accountid = dpaccountinsert.specialdpaccount_accountid and a.specialdpaccount_cmbpid = dpaccountinsert.specialdpaccount_cmbpid) then
    result := '0';
    return;
  end if;
  insert into master_specialdpaccount (specialdpaccount_segmentid, specialdpaccount_dpid, specialdpaccount_dpname, specialdpaccount_accountid,
    specialdpaccount_cmbpid, specialdpaccount_accountname, specialdpaccount_cmcode, specialdpaccount_tmcode, specialdpaccount_groupcode,
    specialdpaccount_createuser, specialdpaccount_createdatetime, specialdpaccount_modifyuser)
  values (specialdpaccount_segmentid, specialdpaccount_dpid, specialdpaccount_dpname, specialdpaccount_accountid, specialdpaccount_cmbpid,
    specialdpaccount_accountname, specialdpaccount_cmcode, specialdpaccount_tmcode, specialdpaccount_groupcode, specialdpaccount_createuser,
    specialdpaccount_createdatetime, nullif(specialdpaccount_modifyuser, '')::int);
  result := '1';
end $$;

insert into config_assetmap (assetmap_productid, assetmap_segment, assetmap_broker, assetmap_exchange, assetmap_code, assetmap_quotecurrency, assetmap_tradinglot,
  assetmap_tradinglotuom, assetmap_pricelot, assetmap_pricelotuom, assetmap_createuser, assetmap_createdatetime, assetmap_dgcxcode)
select '1', 47, 'BRK0000001', '4', 'GOLD', '2', '1', 1, '1', 3, 1, now(), 'DGGOLD' where not exists (select 1 from config_assetmap where assetmap_code = 'GOLD');
insert into trans_fxrate (fxrate_date, fxrate_fromcurrency, fxrate_tocurrency, fxrate_entrytype, fxrate_sourcefile, fxrate_status, fxrate_createuser,
  fxrate_createdatetime, fxrate_modifyuser, fxrate_modifydatetime, fxrate_deleteuser, fxrate_deletedatetime, fxrate_rate, fxrate_exchange)
select '2025-04-01', 2, 1, 'M', '', '', 1, now(), 0, '1900-01-01', 0, '1900-01-01', 85.5, 6 where not exists (select 1 from trans_fxrate where fxrate_date = '2025-04-01');
insert into master_specialdpaccount (specialdpaccount_segmentid, specialdpaccount_dpid, specialdpaccount_dpname, specialdpaccount_accountid, specialdpaccount_cmbpid,
  specialdpaccount_accountname, specialdpaccount_cmcode, specialdpaccount_tmcode, specialdpaccount_groupcode, specialdpaccount_createuser, specialdpaccount_createdatetime)
select 15, 'IN300001', 'Demo Broking Ltd', '10000001', 'IN500001', 'Pool Account', 'CM01', '10001', '0', 1, now()
where not exists (select 1 from master_specialdpaccount where specialdpaccount_dpid = 'IN300001');
