-- Back office reference rows: admin user (password admin), one company, its segments, masters and a few contacts.
insert into tbl_master_user (user_name, user_loginid, user_password) values ('Administrator', 'admin', encode(sha256('admin'), 'hex'));
insert into tbl_master_company (cmp_internalId, cmp_Name) values ('COM0000001', 'Demo Broking Ltd');
insert into tbl_master_segment values (1, 'NSE-CM'), (2, 'NSE-FO'), (3, 'NSE-CDX'), (4, 'DGCX-COMM'), (9, 'NSDL'), (10, 'CDSL');
insert into Tbl_Master_CompanyExchange values (11, 'COM0000001', 1, 'CM', 'TM', '10001', 1), (12, 'COM0000001', 2, 'FO', 'TM', '10001', 2), (13, 'COM0000001', 3, 'CDX', 'TM', '10001', 19), (14, 'COM0000001', 4, 'COMM', 'TM', 'DG0001', 47), (15, 'COM0000001', 9, 'DP', 'NSDL', '15', 9), (16, 'COM0000001', 10, 'DP', 'CDSL', '16', 10);
insert into tbl_master_pageaccess select 1, unnest(array['Assetmapping.aspx', 'Closingrateiframe.aspx', 'DGCX.aspx', 'Exch_Product_Details.aspx', 'FXRateEntryRootPopup.aspx', 'HRrecruitmentagent_general.aspx', 'RebuildCommCurrency.aspx', 'Reco_OrbisTrades.aspx', 'cdslBPList.aspx', 'changeclienttradesNSE.aspx', 'customfiles.aspx', 'dpacc.aspx', 'frmImportNsdlISIN.aspx', 'frm_ImportXSD0n.aspx']);
insert into tbl_master_companyDp values ('COM0000001', 'IN300001', 'NSDL'), ('COM0000001', '12000001', 'CDSL');
insert into Master_Settlements select y || '001', t, s, y || '-' || (y::int + 1), current_date, current_date
  from (select extract(year from current_date - interval '3 months')::int::text y) f, (values ('N', 1), ('F', 2), ('X', 19), ('D', 47)) v(t, s);
insert into Master_Currency (Currency_Name, Currency_AlphaCode, Currency_Symbol) values ('Indian Rupee', 'INR', 'Rs'), ('US Dollar', 'USD', '$'), ('Euro', 'EUR', 'EUR'), ('UAE Dirham', 'AED', 'AED');
insert into Master_Exchange (Exchange_Name, Exchange_ShortName) values ('National Stock Exchange', 'NSE'), ('Bombay Stock Exchange', 'BSE'), ('Multi Commodity Exchange', 'MCX'), ('Dubai Gold and Commodities Exchange', 'DGCX');
insert into Master_UOM (Uom_ShortName) values ('KG'), ('GM'), ('OZ'), ('BBL'), ('MT');
insert into Master_Products (Products_Name, Products_ShortName, Products_ShortNameCode, Products_DerivedFromID) values ('Gold', 'GOLD', 'GOLD', null), ('Silver', 'SILVER', 'SILVER', null), ('Crude Oil', 'CRUDEOIL', 'CRUDEOIL', null), ('Reliance Industries Ltd', 'RELIANCE', 'RELIANCE', null), ('Infosys Ltd', 'INFY', 'INFY', null), ('Nifty 50', 'NIFTY', 'NIFTY', null), ('US Dollar Indian Rupee', 'USDINR', 'USDINR', null), ('Gold Mini', 'GOLDM', 'GOLDM', 1);
insert into Master_Equity (Equity_ProductID, Equity_ExchSegmentID, Equity_TickerSymbol, Equity_Series, Equity_FOIdentifier) values (4, 1, 'RELIANCE', 'EQ', null), (5, 1, 'INFY', 'EQ', null), (4, 2, 'RELIANCE', 'FUT', 'FUTSTK'), (6, 2, 'NIFTY', 'FUT', 'FUTIDX'), (7, 19, 'USDINR', 'FUT', 'FUTCUR'), (1, 47, 'GOLD', 'FUT', 'FUTCOM'), (8, 47, 'GOLDM', 'FUT', 'FUTCOM');
insert into Master_ChargeGroup (ChargeGroup_Code, ChargeGroup_Name, ChargeGroup_Type) values ('BG01', 'Standard Brokerage', 2), ('BG02', 'Premium Brokerage', 2), ('DP01', 'DP Standard', 3), ('DP02', 'DP Staff', 3);
insert into tbl_master_salutation values (1, 'Mr.'), (2, 'Mrs.'), (3, 'Ms.'), (4, 'Dr.'), (24, 'M/s.');
insert into tbl_master_branch values (1, 'Head Office'), (2, 'Mumbai'), (3, 'Kolkata');
insert into tbl_master_ContactSource values (1, 'Advertisement'), (2, 'Reference'), (3, 'Walk-in');
insert into tbl_master_contactstatus values (1, 'Active'), (2, 'Inactive'), (3, 'Prospect');
insert into tbl_master_legalstatus values (1, 'Individual'), (2, 'HUF'), (3, 'Company'), (4, 'Partnership Firm');
insert into tbl_master_contact (cnt_internalId, cnt_ucc, cnt_salutation, cnt_firstName, cnt_middleName, cnt_lastName, cnt_shortName, cnt_branchId, cnt_legalStatus, cnt_contactSource, cnt_contactType, cnt_contactStatus) values
  ('CLI0000001', 'C0001', 1, 'Rahul', 'Kumar', 'Sharma', 'C0001', 1, 1, 1, 'CL', 1),
  ('CLI0000002', 'C0002', 3, 'Priya', '', 'Mehta', 'C0002', 2, 1, 2, 'CL', 1),
  ('CLI0000003', 'C0003', 1, 'Amit', '', 'Verma', 'C0003', 1, 1, 3, 'CL', 1),
  ('BRK0000001', 'B0001', 24, 'Gulf Commodities Brokers', '', '', 'B0001', 1, 3, 2, 'BO', 1);
