-- Rows a new user needs to try every job.

-- Users (sign in as admin / admin123 for NSE-CM, mcxuser / mcx123 for MCX-COMM)
insert into tbl_master_company values ('COM001', 'Sample Securities Ltd');
insert into tbl_master_segment values (1, 'NSE-CM', 1);
insert into tbl_master_segment values (2, 'MCX-COMM', 7);
insert into tbl_master_user values (1, 'admin', 'admin123', 'Administrator', '1');
insert into tbl_master_user values (2, 'mcxuser', 'mcx123', 'Commodity Desk', '2');
insert into tbl_trans_LastSegment values (1, 1, 1, 'COM001', '2026-2027', '2026240N');
insert into tbl_trans_LastSegment values (2, 2, 2, 'COM001', '2026-2027', '2026240C');

-- Pages each group may open (group 2 may not open the CDSL RTA list)
insert into tbl_trans_PageAccess values ('1', 'LiborRatePopup.aspx'), ('1', 'frmVarRateAdd.aspx'), ('1', 'frmNsdlISIN_ShowDetails.aspx'), ('1', 'cdslRTA.aspx'), ('1', 'Marginfoiframe.aspx'), ('1', 'TradechangeCLD.aspx'), ('1', 'contractnogenarationiframe.aspx'), ('1', 'tradeentrycommpopup.aspx');
insert into tbl_trans_PageAccess values ('2', 'LiborRatePopup.aspx'), ('2', 'frmVarRateAdd.aspx'), ('2', 'frmNsdlISIN_ShowDetails.aspx'), ('2', 'Marginfoiframe.aspx'), ('2', 'TradechangeCLD.aspx'), ('2', 'contractnogenarationiframe.aspx'), ('2', 'tradeentrycommpopup.aspx');

-- Instruments of exchange segments 1 (NSE-CM) and 2 (NSE-FO)
insert into master_equity values (1, 'RELIANCE', 'EQ', 1), (2, 'INFY', 'EQ', 1), (3, 'TCS', 'EQ', 1), (4, 'NIFTY', 'FUT', 2), (5, 'BANKNIFTY', 'FUT', 2);

-- NSDL ISIN RTA details (open frmNsdlISIN_ShowDetails.aspx?Id=1 or ?Id=2)
insert into Master_NsdlISIN values (1, 'INE000A01011', 'Sample Textiles Ltd', 'IN200101', 'Alpha Registry Services Pvt Ltd'), (2, 'INE000B01012', 'Sample Power Ltd', 'IN200202', 'Beacon Share Registrars Ltd');
insert into Master_NsdlBPList values ('IN200101', 'Alpha Registry Services Pvt Ltd', '12 Park Street', 'Fort', 'Mumbai 400001', '022-22001100', '022-22001199'), ('IN200202', 'Beacon Share Registrars Ltd', '5 Ring Road', 'Lajpat Nagar', 'New Delhi 110024', '011-26002200', '011-26002299');

-- CDSL RTA list
insert into Master_CdslRTA values ('CR001', 'Crest Corporate Registrars', '8 Lake Road, Kolkata', '033-24001000'), ('CR002', 'Delta Transfer Agents', '21 MG Road, Bengaluru', '080-25002000'), ('CR003', 'Everest Share Services', '3 Ashram Road, Ahmedabad', '079-26003000');

-- F&O margin file import (margins of 10 Dec 2026 already imported for NSE-CM, COM001)
insert into Trans_MarginFO (MarginFO_Date, MarginFO_Symbol, MarginFO_Margin, MarginFO_Kind, MarginFO_Segment, MarginFO_CompanyID, MarginFO_CreateUser) values ('2026-12-10 00:00:00', 'NIFTY', 12.5, 1, 1, 'COM001', 1), ('2026-12-10 00:00:00', 'BANKNIFTY', 14, 1, 1, 'COM001', 1);

-- LIBOR rate popup (a rate of 1 Dec 2026 for USD)
insert into Master_Currency values (1, 'US Dollar', 'USD'), (2, 'Euro', 'EUR'), (3, 'Pound Sterling', 'GBP');
insert into Trans_Libor values (1, 1, '2026-12-01 00:00:00', 5.25, 1, '2026-12-01 10:00:00', null, null);

-- Daily VaR margin rate (RELIANCE on 12 Dec 2026, NSE-CM)
insert into trans_dailyvar values (1, '2026-12-12 00:00:00', 8.5, 0, 8.5, 3.5, 0, 0, 12, 1, 1, 'COM001', 1, '2026-12-12 10:00:00', null, null, '2026-2027');

-- Trade change (CLD) export: trades of 9 Dec 2026 whose client was changed (OldCustomerID set); client CLD03 has no code
insert into tbl_master_companyExchange values ('COM001', 1, '12345'), ('COM001', 2, '56789');
insert into tbl_master_contact (cnt_internalId, cnt_ucc, cnt_firstName, cnt_branchid) values ('CLD01', 'C1001', 'Asha Rao', 1), ('CLD02', 'C1002', 'Vikram Shah', 1), ('CLD03', null, 'Neha Iyer', 1);
insert into trans_exchangetrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeDate, ExchangeTrades_TradeNumber, ExchangeTrades_CustomerID, ExchangeTrades_OldCustomerID, exchangetrades_tradechangeacceptedbyexchange) values
 ('COM001', 1, '2026-12-09 00:00:00', 'CLD1001', 'CLD02', 'CLD01', null), ('COM001', 1, '2026-12-09 00:00:00', 'CLD1002', 'CLD02', 'CLD03', null),
 ('COM001', 1, '2026-12-09 00:00:00', 'CLD1003', 'CLD01', null, null), ('COM001', 1, '2026-12-09 00:00:00', 'CLD1004', 'CLD01', 'CLD02', '07'),
 ('COM001', 2, '2026-12-09 00:00:00', 'CLD2001', 'CLD01', 'CLD02', null);

-- Commodity trade entry: MCX commodities, clients and other parties
insert into master_equity (Equity_SeriesID, Equity_TickerSymbol, Equity_Series, Equity_ExchSegmentID) values (7001, 'GOLD', 'FUTCOM', 7), (7002, 'SILVER', 'FUTCOM', 7), (7003, 'CRUDEOIL', 'FUTCOM', 7);
insert into tbl_master_contact (cnt_internalId, cnt_ucc, cnt_firstName, cnt_branchid) values ('CL901', 'C901', 'Anand Traders', 1), ('CL902', 'C902', 'Bharat Metals', 1);
insert into tbl_master_party (party_id, party_name) values ('PT901', 'MCX Clearing House'), ('PT902', 'Mehta Sub-Broking');

-- Contract note numbers: NSE-CM settlement 2026240 N (from 2026-12-11), its contract pattern, clients, branches, groups, trades
insert into Master_Settlements values (1201, 1, '2026240', 'N', '2026-2027', '2026-12-11 00:00:00');
insert into Config_BrokerageMain values (1201, 'COM001', 1, 2, '2026-04-01 00:00:00', null);
insert into tbl_master_branch values (12, 'Mumbai Fort'), (13, 'Pune Camp');
insert into tbl_master_contact (cnt_internalId, cnt_ucc, cnt_firstName, cnt_branchid) values ('CL1201', 'C1201', 'Asha Mehta', 12), ('CL1202', 'C1202', 'Ravi Shah', 12), ('CL1203', 'C1203', 'Sunil Das', 13);
insert into tbl_master_groupmaster values (1201, 'Mehta Family', 'Family'), (1202, 'Desk A', 'Dealer');
insert into tbl_trans_group values (1201, 'CL1201', 1201, 'Family'), (1202, 'CL1203', 1201, 'Family'), (1203, 'CL1202', 1202, 'Dealer');
insert into trans_exchangetrades (exchangetrades_id, ExchangeTrades_CustomerID, ExchangeTrades_ProductSeriesID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_UnitPrice, ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType, ExchangeTrades_TradeDate, ExchangeTrades_FinYear)
 select *, 'COM001', 1, '2026240', 'N', '2026-12-11 10:30:00', '2026-2027' from (values (1201, 'CL1201', 1, 'B', 10, 2850), (1202, 'CL1201', 2, 'S', 5, 1910), (1203, 'CL1202', 3, 'B', 2, 4100), (1204, 'CL1203', 1, 'S', 8, 2855));
