-- OtherApply 測試資料：115 年度

INSERT INTO sysMenu (PK_MnuNo, mnuName, mnuMode) VALUES ('A0101', '其他會簽', 'mod=2');

-- 使用者 1：模式 2 (審核)；使用者 2：模式 1；使用者 3：無權限
INSERT INTO sysMenuRight (PK_MnuNo, usrSysNo, rgtMode) VALUES ('A0101', 1, '2'), ('A0101', 2, '1');

INSERT INTO codDepartName (dptCode, dptName) VALUES ('A01', '秘書室'), ('B02', '會計室'), ('C03', '資訊室');

INSERT INTO codPlanCode (codCodeVer, plnPlanCode, plnPlanName, plnLevel, plnLevelEnd) VALUES
    (115, '1000', '一般行政', 1, 1),
    (115, '1001', '行政管理', 2, 99),
    (115, '1002', '資訊管理', 2, 99),
    (115, '2000', '業務推動', 1, 1),
    (115, '2001', '業務宣導', 2, 99);

-- 分類 1、2 及其他分類，兩層
INSERT INTO codOutlayCode (codCodeVer, oulOutlayCode, oulOutlayName, oulKind, oulLevel, oulLevelEnd) VALUES
    (115, '100', '人事費', '1', 1, 1),
    (115, '110', '法定編制人員待遇', '1', 2, 99),
    (115, '200', '業務費', '2', 1, 1),
    (115, '210', '物品', '2', 2, 99),
    (115, '300', '設備及投資', '3', 1, 1),
    (115, '310', '資訊設備', '3', 2, 99),
    (115, '400', '獎補助費', '4', 1, 1),
    (115, '410', '對國內團體之捐助', '4', 2, 99);

INSERT INTO codBgtOrigin (orgCode, orgName) VALUES ('1', '年度預算'), ('2', '追加預算');

INSERT INTO codAccKindName (accKind, accKindName) VALUES ('1', '普通基金'), ('2', '特別收入基金');

INSERT INTO codBizName (codCodeVer, BizCode, BizName) VALUES (115, '01', '一般業務'), (115, '02', '專案業務');

INSERT INTO codPayee (pyeNo, pyeName, pyeKind) VALUES
    ('12345678', '大同文具行', '1'),
    ('87654321', '光明資訊公司', '1'),
    ('A123456789', '王小明', '2');

INSERT INTO bgtBudget (bgtYear, bgtPlanCode, bgtSourceCode, bgtAccKind, bgtOutlayCode, bgtMoney) VALUES
    (115, '1001', '1', '1', '310', 100000),
    (115, '1001', '1', '1', '410', 50000),
    (115, '2001', '1', '1', '410', 30000);

-- 十二筆會簽主檔：單位 A01 / B02 交替，每月一筆
INSERT INTO tsbApply (tsbYear, tsbApplyNo, tsbApplyWordNum, tsbBgtYear, tsbMarkDate, tsbMarkUnitNo, tsbMarkUserNo, tsbWorkUnitNo,
                      tsbWorkUserNo, tsbPlanCode, tsbTrustSubsidyName, tsbMoney, tsbKindNum, IsInterest, IsTransfer, tsbPassFlag)
SELECT 115, n, '115' || lpad(n::text, 5, '0'), 115, make_date(2026, n, 10), 'A01', 'admin',
       CASE WHEN n % 2 = 0 THEN 'B02' ELSE 'A01' END, CASE WHEN n % 2 = 0 THEN 'clerk' ELSE 'admin' END,
       CASE WHEN n <= 6 THEN '1001' ELSE '2001' END, CASE WHEN n <= 6 THEN '辦公用品採購' ELSE '業務宣導印刷' END || n,
       1000 * n, 'Other', '0', '0', '0'
FROM generate_series(1, 12) AS n;
