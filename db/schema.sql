-- 門市入口網站資料庫 (SQLite): 結構與範例資料, 日期以今天為準
create table POS_storedat (NO_STORE text primary key, NM_STORE text, GID text, HID text);
create table POS_userdat (USER_ID text primary key, NO_STORE text, TYPE_STORE text);
create table OLAPLOG (LoginUserId text, Sel text, Area text, AreaIndex text);
create table HQ_postdoc (UID text primary key, NO_STORE text, SUBJECT text, DESCRIPTIONHTML text, CREATE_ID text, CREATE_DT datetime, MESGLEVEL text, BEG_DATE text, END_DATE text);
create table POS_postdoc (UID text primary key, NO_STORE text, SUBJECT text, DESCRIPTIONHTML text, CREATE_ID text, CREATE_DT datetime, MESGLEVEL text, BEG_DATE text, END_DATE text);
create table SYS_repairptype (CLASS_NO text primary key, CLASS_NAME text);
create table HQ_Repair (MsgId text primary key, RP_UID text, RP_STATUS text, NO_STORE text, RP_CONTENT text, RP_DESC text, RP_FACTORY text, RP_EXPIRY datetime, RP_TYPE text, FILES text, CREATE_ID text, CREATE_DT datetime);
create table Appointments (UniqueID integer primary key, Subject text, StartDate datetime, EndDate datetime);
create table salerec (comcode text, sys_date text, sys_time text, tran_no text, barcode text, FA2 text, pay text, pay_name text, amount numeric);

insert into POS_storedat values ('001', '台北店', 'G01', 'H01'), ('002', '台中店', 'G02', 'H01'), ('003', '高雄店', 'G03', 'H01');
insert into POS_userdat values ('hq', '', '1'), ('s001', '001', '2');
insert into SYS_repairptype values ('01', '收銀機'), ('02', '冷凍櫃');

insert into POS_postdoc values
 ('P1', '001', '今日盤點', '晚上十點 盤點', 'hq', datetime('now', 'localtime'), 'L', strftime('%Y%m%d', 'now', 'localtime', '-1 day'), strftime('%Y%m%d', 'now', 'localtime', '+7 day')),
 ('P2', '001', '冷氣檢修', null, 's001', datetime('now', 'localtime', '-3 day'), 'H', strftime('%Y%m%d', 'now', 'localtime', '-3 day'), strftime('%Y%m%d', 'now', 'localtime', '+3 day')),
 ('P3', '002', '新品上架', '飲料新品', 'hq', datetime('now', 'localtime', '-2 day'), 'L', strftime('%Y%m%d', 'now', 'localtime', '-2 day'), strftime('%Y%m%d', 'now', 'localtime', '+2 day')),
 ('P4', '001', '過期公告', '已下架', 'hq', datetime('now', 'localtime', '-30 day'), 'L', strftime('%Y%m%d', 'now', 'localtime', '-30 day'), strftime('%Y%m%d', 'now', 'localtime', '-20 day'));
insert into HQ_postdoc values
 ('H1', '001', '年終會議', '全體店長出席', 'hq', datetime('now', 'localtime', '-1 day'), 'H', strftime('%Y%m%d', 'now', 'localtime', '-1 day'), strftime('%Y%m%d', 'now', 'localtime', '+5 day')),
 ('H2', '002', '系統更新', null, 'hq', datetime('now', 'localtime', '-4 day'), 'L', strftime('%Y%m%d', 'now', 'localtime', '-4 day'), strftime('%Y%m%d', 'now', 'localtime', '+5 day'));

insert into HQ_Repair values
 ('R1', 'RP001', '提出', '001', '收銀機無法開機', null, '甲廠', datetime('now', 'localtime', '+3 day'), '01', '', 's001', datetime('now', 'localtime', '-1 day')),
 ('R2', 'RP002', '處理中', '001', '冷凍櫃溫度過高', '已派員', '乙廠', datetime('now', 'localtime', '-2 day'), '02', '', 's001', datetime('now', 'localtime', '-5 day')),
 ('R3', 'RP003', '已處理', '001', '收銀機卡紙', '已更換', '甲廠', datetime('now', 'localtime', '-1 day'), '01', '', 's001', datetime('now', 'localtime', '-6 day')),
 ('R4', 'RP004', '已結案', '001', '冷凍櫃門鬆脫', '已修復', '乙廠', datetime('now', 'localtime', '-9 day'), '02', '', 's001', datetime('now', 'localtime', '-10 day')),
 ('R5', 'RP005', '提出', '002', '冷凍櫃異音', null, '乙廠', datetime('now', 'localtime', '+5 day'), '02', '', 'hq', datetime('now', 'localtime', '-2 day'));

insert into Appointments (Subject, StartDate, EndDate) values
 ('店長會議', strftime('%Y-%m-05 10:00:00', 'now', 'localtime'), strftime('%Y-%m-05 12:00:00', 'now', 'localtime')),
 ('教育訓練', strftime('%Y-%m-12 09:00:00', 'now', 'localtime'), strftime('%Y-%m-13 17:00:00', 'now', 'localtime'));

insert into salerec values
 ('001', date('now', 'localtime'), '09:10', 'T1', '4710001', '綠茶', '01', '現金', 50),
 ('001', date('now', 'localtime'), '09:30', 'T2', '4710002', '便當', '02', '信用卡', 90),
 ('001', date('now', 'localtime'), '09:30', 'T2', '4710001', '綠茶', '02', '信用卡', 25),
 ('001', date('now', 'localtime'), '13:20', 'T3', '4710002', '便當', '01', '現金', 90),
 ('001', date('now', 'localtime'), strftime('%H:%M', 'now', 'localtime'), 'T4', '4710003', '咖啡', '01', '現金', 45),
 ('001', date('now', 'localtime', '-1 day'), '12:00', 'T0', '4710003', '咖啡', '01', '現金', 500),
 ('002', date('now', 'localtime'), '11:05', 'T1', '4710003', '咖啡', '01', '現金', 60),
 ('002', date('now', 'localtime'), '16:40', 'T2', '4710004', '麵包', '02', '信用卡', 35),
 ('002', date('now', 'localtime'), strftime('%H:%M', 'now', 'localtime'), 'T3', '4710004', '麵包', '01', '現金', 70);

-- 營業速報: 今日銷售 (時段/付款/品項), exec dbo.POS_營業速報*表 @COMNO 讀取
create view SALE_today as
 select s.comcode 'COMNO', d.NM_STORE, case when substr(s.sys_time, 1, 2) <= '10' then '00-10' else substr(s.sys_time, 1, 2) || '-' || substr(s.sys_time, 1, 2) end 'slot', s.*
 from salerec s left join POS_storedat d on d.NO_STORE = s.comcode where s.sys_date = date('now', 'localtime');
create view POS_營業速報時段表 as
 select COMNO || slot 'MsgId', NM_STORE, 10 + row_number() over (partition by COMNO order by slot) 'sno', slot 'pay', slot 'pay_name', sum(amount) 'amount', count(distinct tran_no) 'trancount', sum(amount) / count(distinct tran_no) 'avg', COMNO
 from SALE_today group by COMNO, slot order by COMNO, slot;
create view POS_營業速報付款表 as
 select COMNO || pay 'MsgId', NM_STORE, 10 + row_number() over (partition by COMNO order by pay) 'sno', pay, pay_name, sum(amount) 'amount', count(distinct tran_no) 'trancount', sum(amount) / count(distinct tran_no) 'avg', COMNO
 from SALE_today group by COMNO, pay order by COMNO, pay;
create view POS_營業速報品項表 as
 select COMNO || barcode 'MsgId', NM_STORE, 10 + row_number() over (partition by COMNO order by barcode) 'sno', barcode 'pay', FA2 'pay_name', sum(amount) 'amount', count(distinct tran_no) 'trancount', sum(amount) / count(distinct tran_no) 'avg', COMNO
 from SALE_today group by COMNO, barcode order by COMNO, barcode;
