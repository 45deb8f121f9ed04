-- Tables of the broker back office (plain SQL; dates are text 'yyyy-MM-dd HH:mm:ss').

-- Sign-in, segments and page access
create table tbl_master_user (user_id integer primary key, user_loginId text not null unique, user_password text not null, user_name text, user_group text not null);
create table tbl_master_segment (seg_id integer primary key, seg_name text not null, seg_ExchangeSegmentID integer not null);
create table tbl_trans_LastSegment (ls_id integer primary key, ls_userId integer not null, ls_lastSegment integer not null, ls_lastCompany text not null, ls_lastFinYear text not null, ls_lastSettNo text not null);
create table tbl_master_company (cmp_id text primary key, cmp_name text not null);
create table tbl_trans_PageAccess (pa_group text not null, pa_page text not null);

-- Shared by several jobs: instruments, clients, exchange trades
create table master_equity (Equity_SeriesID integer primary key, Equity_TickerSymbol text, Equity_Series text, Equity_ExchSegmentID integer not null);
create table tbl_master_contact (cnt_internalId text primary key, cnt_ucc text, cnt_firstName text, cnt_branchid integer);
create table trans_exchangetrades (exchangetrades_id integer primary key, ExchangeTrades_CompanyID text, ExchangeTrades_Segment integer, ExchangeTrades_SettlementNumber text, ExchangeTrades_SettlementType text, ExchangeTrades_TradeDate text, ExchangeTrades_TradeNumber text, ExchangeTrades_CustomerID text, ExchangeTrades_OldCustomerID text, ExchangeTrades_ProductSeriesID integer, ExchangeTrades_BuySell text, ExchangeTrades_Quantity numeric, ExchangeTrades_UnitPrice numeric, ExchangeTrades_FinYear text, ExchangeTrades_ContractNoteNumber text, exchangetrades_tradechangeacceptedbyexchange text);

-- NSDL ISIN RTA details
create table Master_NsdlISIN (NSDLISIN_ID integer primary key, NSDLISIN_Number text, NSDLISIN_CompanyName text, NSDLISIN_RTACode text, NSDLISIN_RTAName text);
create table Master_NsdlBPList (NsdlBPList_BPID text primary key, NsdlBPList_BPName text, NsdlBPList_BPAddress1 text, NsdlBPList_BPAddress2 text, NsdlBPList_BPAddress3 text, NsdlBPList_BPPhone text, NsdlBPList_BPFax text);

-- CDSL RTA list
create table Master_CdslRTA (CdslRTA_ID text primary key, CdslRTA_Name text, CdslRTA_Address text, CdslRTA_Phone text);

-- F&O margin file import (MarginFO_Kind: the file kind 1-7 of the import page)
create table Trans_MarginFO (MarginFO_ID integer primary key, MarginFO_Date text, MarginFO_Symbol text, MarginFO_Margin numeric, MarginFO_Adhoc numeric, MarginFO_Kind integer, MarginFO_Segment integer, MarginFO_CompanyID text, MarginFO_CreateUser integer);

-- LIBOR rate popup
create table Master_Currency (Currency_id integer primary key, Currency_Name text, Currency_AlphaCode text);
create table Trans_Libor (Libor_ID integer primary key, Libor_CurFrom integer, Libor_DateFrom text, Libor_Rate numeric, Libor_CreateUser integer, Libor_CreateDateTime text, Libor_ModifyUser integer, Libor_ModifyDateTime text);

-- Daily VaR margin rate
create table trans_dailyvar (DailyVar_ID integer primary key, DailyVar_Date text, DailyVar_SecurityVar numeric, DailyVar_IndexVar numeric, DailyVar_VarMargin numeric, DailyVar_ExtremeLossRate numeric, DailyVar_AdhocMargin numeric, DailyVar_SpecialMargin numeric, DailyVar_AppMargin numeric, DailyVar_ProductSeriesID integer, DailyVar_ExchangeSegmentID integer, DailyVar_CompanyID text, DailyVar_CreateUser integer, DailyVar_CreateDateTime text, DailyVar_ModifyUser integer, DailyVar_ModifyDateTime text, DailyVar_FinYear text);

-- Trade change (CLD) export (exch_TMCode: the company's trading-member code in a segment)
create table Trans_ExportFiles (ExportFiles_ID integer primary key, ExportFiles_Segment integer, ExportFiles_Type text, ExportFiles_Name text, ExportFiles_Path text, ExportFiles_CreateUser text, ExportFiles_CreateDateTime text);
create table tbl_master_companyExchange (exch_compId text, exch_segmentId integer, exch_TMCode text);

-- Commodity trade entry (one row a side of a trade; IsClient Y when that side's party is a client, else a tbl_master_party row)
create table trans_comexchangetrades (ComExchangeTrades_ID integer primary key, ComExchangeTrades_CompanyID text, ComExchangeTrades_Segment integer, ComExchangeTrades_FinYear text, ComExchangeTrades_SettlementNumber text, ComExchangeTrades_SettlementType text, ComExchangeTrades_TradeDate text, ComExchangeTrades_OrderNumber text, ComExchangeTrades_TradeNumber text, ComExchangeTrades_CustomerID text, ComExchangeTrades_IsClient text, ComExchangeTrades_BuySell text, ComExchangeTrades_ProductSeriesID integer, ComExchangeTrades_TradeCategory text, ComExchangeTrades_QuantityLots numeric, ComExchangeTrades_UnitPrice numeric, ComExchangeTrades_Remarks text, ComExchangeTrades_CreateUser integer);
create table tbl_master_party (party_id text primary key, party_name text not null);

-- Contract note numbers (Trans_ContractNoteNumbers: each number given in a company, segment, year; cnn_Free 1 once freed)
create table Master_Settlements (Settlements_ID integer primary key, Settlements_ExchangeSegmentID integer, Settlements_Number text, Settlements_TypeSuffix text, Settlements_FinYear text, Settlements_StartDateTime text);
create table Config_BrokerageMain (BrokerageMain_ID integer primary key, BrokerageMain_CompanyID text, BrokerageMain_SegmentID integer, BrokerageMain_ContractPattern integer, BrokerageMain_FromDate text, BrokerageMain_UntilDate text);
create table tbl_master_branch (branch_id integer primary key, branch_description text);
create table tbl_master_groupmaster (gpm_id integer primary key, gpm_Description text, gpm_Type text);
create table tbl_trans_group (grp_id integer primary key, grp_contactId text, grp_groupMaster integer, grp_groupType text);
create table Trans_ContractNoteNumbers (cnn_CompanyID text, cnn_Segment integer, cnn_FinYear text, cnn_Number integer, cnn_Free integer);
