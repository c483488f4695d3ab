-- Settlement fees (DGCX.aspx) and recruitment agents (HRrecruitmentagent_general.aspx): procedures and sample rows.
create or replace function settlementfeedg_insert(settlementfee_companyid text, settlementfee_segmentid text, settlementfee_groupcode text, settlementfee_assettype text,
  settlementfee_producttype text, settlementfee_productid text, settlementfee_exchangeid text, settlementfee_tradetype text, settlementfee_trantype text,
  settlementfee_rate text, settlementfee_ratetype text, settlementfee_calculateon text, settlementfee_decimals text, settlementfee_roundoff text,
  settlementfee_minperunit text, settlementfee_maxperunit text, settlementfee_chargecurrency text, settlementfee_stapplicable text, settlementfee_datefrom text,
  settlementfee_createuser text, settlementfee_createtime text, settlementfee_modifyuser text) returns void language sql as $$
insert into config_settlementfee (settlementfee_companyid, settlementfee_segmentid, settlementfee_groupcode, settlementfee_assettype, settlementfee_producttype,
  settlementfee_productid, settlementfee_exchangeid, settlementfee_tradetype, settlementfee_trantype, settlementfee_rate, settlementfee_ratetype, settlementfee_calculateon,
  settlementfee_decimals, settlementfee_roundoff, settlementfee_minperunit, settlementfee_maxperunit, settlementfee_chargecurrency, settlementfee_stapplicable,
  settlementfee_datefrom, settlementfee_createuser, settlementfee_createtime, settlementfee_modifyuser)
values ($1, nullif($2, '')::int, $3, $4, $5, $6, $7, nullif($8, '')::int, nullif($9, '')::int, nullif($10, '')::numeric, nullif($11, '')::int, nullif($12, '')::int,
  nullif($13, '')::int, nullif($14, '')::int, nullif($15, '')::numeric, nullif($16, '')::numeric, $17, nullif($18, '')::int,
  nullif($19, '')::timestamp, nullif($20, '')::int, coalesce(nullif($21, '')::timestamp, localtimestamp), nullif($22, '')::int)
$$;

create or replace function settlementfeedg_update(settlementfee_companyid text, settlementfee_segmentid text, settlementfee_groupcode text, settlementfee_assettype text,
  settlementfee_producttype text, settlementfee_productid text, settlementfee_exchangeid text, settlementfee_tradetype text, settlementfee_trantype text,
  settlementfee_rate text, settlementfee_ratetype text, settlementfee_calculateon text, settlementfee_decimals text, settlementfee_roundoff text,
  settlementfee_minperunit text, settlementfee_maxperunit text, settlementfee_chargecurrency text, settlementfee_stapplicable text, settlementfee_datefrom text,
  settlementfee_modifyuser text, settlementfee_modifydate text, settlementfee_id text) returns void language sql as $$
update config_settlementfee set settlementfee_companyid = $1, settlementfee_segmentid = nullif($2, '')::int, settlementfee_groupcode = $3, settlementfee_assettype = $4,
  settlementfee_producttype = $5, settlementfee_productid = $6, settlementfee_exchangeid = $7, settlementfee_tradetype = nullif($8, '')::int,
  settlementfee_trantype = nullif($9, '')::int, settlementfee_rate = nullif($10, '')::numeric, settlementfee_ratetype = nullif($11, '')::int,
  settlementfee_calculateon = nullif($12, '')::int, settlementfee_decimals = nullif($13, '')::int, settlementfee_roundoff = nullif($14, '')::int,
  settlementfee_minperunit = nullif($15, '')::numeric, settlementfee_maxperunit = nullif($16, '')::numeric, settlementfee_chargecurrency = $17,
  settlementfee_stapplicable = nullif($18, '')::int, settlementfee_datefrom = coalesce(nullif($19, '')::timestamp, settlementfee_datefrom),
  settlementfee_modifyuser = nullif($20, '')::int, settlementfee_modifydate = coalesce(nullif($21, '')::timestamp, localtimestamp)
where settlementfee_id = $22::int
$$;

create or replace function contactinsert(contacttype text, cnt_ucc text, cnt_salutation text, cnt_firstname text, cnt_middlename text, cnt_lastname text,
  cnt_shortname text, cnt_branchid text, cnt_sex text, cnt_maritalstatus text, out result varchar, cnt_dob text, cnt_anniversarydate text, cnt_legalstatus text,
  cnt_education text, cnt_profession text, cnt_organization text, cnt_jobresponsibility text, cnt_designation text, cnt_industry text, rpartner text,
  cnt_registrationdate text, cnt_rating text, cnt_reason text, cnt_contactsource text, cnt_referedby text, cnt_contacttype text, cnt_contactstatus text,
  lastmodifyuser text, bloodgroup text, weblogin text, password text) language plpgsql as $$
#variable_conflict use_variable
declare prefix text := coalesce((select m.p from (values ('CL', 'CLI'), ('BO', 'BRK'), ('RA', 'RAG')) m(t, p) where m.t = cnt_contacttype), upper(left(cnt_contacttype, 3)));
begin
  if exists (select 1 from tbl_master_contact c where lower(c.cnt_shortname) = lower(trim(cnt_shortname))) then
    raise exception 'Code % already exists', cnt_shortname;
  end if;
  select prefix || lpad((coalesce(max(substr(c.cnt_internalid, length(prefix) + 1)::int), 0) + 1)::text, 7, '0') into result
    from tbl_master_contact c where c.cnt_internalid ~ ('^' || prefix || '[0-9]+$');
  insert into tbl_master_contact (cnt_internalid, cnt_ucc, cnt_salutation, cnt_firstname, cnt_middlename, cnt_lastname, cnt_shortname, cnt_branchid, cnt_sex,
    cnt_maritalstatus, cnt_dob, cnt_anniversarydate, cnt_legalstatus, cnt_education, cnt_profession, cnt_organization, cnt_jobresponsibility, cnt_designation,
    cnt_industry, cnt_contactsource, cnt_referedby, cnt_contacttype, cnt_contactstatus, lastmodifydate, lastmodifyuser)
  values (result, cnt_ucc, nullif(cnt_salutation, '')::int, cnt_firstname, cnt_middlename, cnt_lastname, trim(cnt_shortname), nullif(cnt_branchid, '')::int, cnt_sex,
    cnt_maritalstatus, nullif(cnt_dob, '')::timestamp, nullif(cnt_anniversarydate, '')::timestamp, nullif(cnt_legalstatus, '')::int, cnt_education, cnt_profession,
    cnt_organization, cnt_jobresponsibility, cnt_designation, cnt_industry, nullif(cnt_contactsource, '')::int, cnt_referedby, cnt_contacttype,
    nullif(cnt_contactstatus, '')::int, localtimestamp, nullif(lastmodifyuser, '')::int);
end $$;

insert into config_settlementfee (settlementfee_companyid, settlementfee_segmentid, settlementfee_groupcode, settlementfee_assettype, settlementfee_producttype,
  settlementfee_productid, settlementfee_exchangeid, settlementfee_tradetype, settlementfee_trantype, settlementfee_rate, settlementfee_ratetype, settlementfee_calculateon,
  settlementfee_decimals, settlementfee_roundoff, settlementfee_minperunit, settlementfee_maxperunit, settlementfee_chargecurrency, settlementfee_stapplicable,
  settlementfee_datefrom, settlementfee_createuser, settlementfee_createtime, settlementfee_modifyuser)
select 'COM0000001', 14, 'BG01', 'COM', 'FUT', '1', '4', 0, 0, 0.02, 2, 3, 2, 1, 0.5, 10, '4', 1, '2024-04-01', 1, localtimestamp, 0
where not exists (select 1 from config_settlementfee);
do $$ begin
  if not exists (select 1 from tbl_master_contact where cnt_contacttype = 'RA') then
    perform contactinsert('Vendor', '', '24', 'Sample Recruiters', '', '', 'RA0001', '1', '', '', '2015-06-01', '', '3', '', '', '', '', '', '', '', '', '', '', '2', '', 'RA', '1', '1', '', '', '');
  end if;
end $$;
