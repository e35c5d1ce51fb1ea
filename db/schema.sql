-- OtherApply 資料表 (PostgreSQL)：欄位名稱同 DTO 及實體屬性

CREATE TABLE sysMenu (
    PK_MnuNo varchar(20) PRIMARY KEY,
    mnuName varchar(50),
    mnuMode varchar(50)
);

CREATE TABLE sysMenuRight (
    PK_MnuNo varchar(20) NOT NULL,
    usrSysNo integer NOT NULL,
    rgtMode varchar(1) NOT NULL,
    PRIMARY KEY (PK_MnuNo, usrSysNo)
);

CREATE TABLE codDepartName (
    dptCode varchar(10) PRIMARY KEY,
    dptName varchar(50)
);

CREATE TABLE codPlanCode (
    codCodeVer integer NOT NULL,
    plnPlanCode varchar(20) NOT NULL,
    plnPlanName varchar(100),
    plnLevel integer,
    plnLevelEnd integer,
    PRIMARY KEY (codCodeVer, plnPlanCode)
);

CREATE TABLE codOutlayCode (
    codCodeVer integer NOT NULL,
    oulOutlayCode varchar(20) NOT NULL,
    oulOutlayName varchar(100),
    oulKind varchar(1),
    oulLevel integer,
    oulLevelEnd integer,
    PRIMARY KEY (codCodeVer, oulOutlayCode)
);

CREATE TABLE codBgtOrigin (
    orgCode varchar(10) PRIMARY KEY,
    orgName varchar(50)
);

CREATE TABLE codAccKindName (
    accKind varchar(10) PRIMARY KEY,
    accKindName varchar(50)
);

CREATE TABLE codBizName (
    codCodeVer integer NOT NULL,
    BizCode varchar(10) NOT NULL,
    BizName varchar(50),
    PRIMARY KEY (codCodeVer, BizCode)
);

CREATE TABLE codPayee (
    pyeNo varchar(20) PRIMARY KEY,
    pyeName varchar(100),
    pyeKind varchar(10)
);

CREATE TABLE bgtBudget (
    bgtYear integer NOT NULL,
    bgtPlanCode varchar(20) NOT NULL,
    bgtSourceCode varchar(10) NOT NULL,
    bgtAccKind varchar(10) NOT NULL,
    bgtOutlayCode varchar(20) NOT NULL,
    bgtMoney numeric(14, 0) NOT NULL,
    PRIMARY KEY (bgtYear, bgtPlanCode, bgtSourceCode, bgtAccKind, bgtOutlayCode)
);

CREATE TABLE tsbApply (
    tsbYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbApplyWordNum varchar(20),
    tsbTSBYear integer,
    tsbBgtYear integer,
    tsbMarkDate timestamp,
    tsbMarkUnitNo varchar(10),
    tsbMarkUserNo varchar(20),
    tsbWorkUnitNo varchar(10),
    tsbWorkUserNo varchar(20),
    tsbPlanCode varchar(20),
    tsbTrustSubsidyName varchar(200),
    tsbMoney numeric(14, 0),
    tsbKindNum varchar(10),
    IsInterest varchar(1),
    IsTransfer varchar(1),
    tsbPassFlag varchar(1),
    tsbPassDTime timestamp,
    tsbPassUser varchar(20),
    tsbCreateDTime timestamp,
    tsbCreateUser varchar(20),
    tsbModifyDTime timestamp,
    tsbModifyUser varchar(20),
    PRIMARY KEY (tsbYear, tsbApplyNo)
);

CREATE TABLE tsbApplyDtl (
    tsbYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbApplySeq integer NOT NULL,
    tsbBgtYear integer,
    tsbBgtMonth integer,
    tsbOutlayYear integer,
    tsbOutlayCode varchar(20),
    tsbPlanCode varchar(20),
    tsbBgtSourceCode varchar(10),
    tsbAccKind varchar(10),
    tsbBgtDepCode varchar(10),
    tsbBizCode varchar(10),
    tsbMoney numeric(14, 0),
    tsbMoney1 numeric(14, 0),
    tsbMemo varchar(200),
    tsbMemOfLegislative varchar(200),
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbApplySeq)
);

CREATE TABLE tsbDecide (
    tsbYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbDecideNo integer NOT NULL,
    tsbDecideDate timestamp,
    tsbMarkUnitNo varchar(10),
    tsbMarkUserNo varchar(20),
    tsbWorkUnitNo varchar(10),
    tsbWorkUserNo varchar(20),
    tsbMoney numeric(14, 0),
    tsbMemo varchar(200),
    tsbDecideFlag varchar(1),
    tsbPassFlag varchar(1),
    tsbPassDTime timestamp,
    tsbPassUser varchar(20),
    tsbCreateDTime timestamp,
    tsbCreateUser varchar(20),
    tsbModifyDTime timestamp,
    tsbModifyUser varchar(20),
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo)
);

CREATE TABLE tsbDecideDtl (
    tsbYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbApplySeq integer NOT NULL,
    tsbDecideNo integer NOT NULL,
    tsbDecideSeq integer NOT NULL,
    tsbBgtKind varchar(1),
    tsbBgtYear integer,
    tsbOutlayYear integer,
    tsbOutlayCode varchar(20),
    tsbPlanCode varchar(20),
    tsbBgtSourceCode varchar(10),
    tsbBgtDepCode varchar(10),
    tsbAccKind varchar(10),
    tsbMoney numeric(14, 0),
    tsbMoney1 numeric(14, 0),
    tsbMoneyTotal numeric(14, 0),
    tsbContractDTime timestamp,
    tsbCaseKind varchar(1),
    tsbPayeeNo varchar(20),
    tsbPayeeName varchar(100),
    tsbPayeeKind varchar(10),
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq)
);

CREATE TABLE tsbPay (
    tsbYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbDecideNo integer NOT NULL,
    tsbPayYear integer NOT NULL,
    tsbPayNo integer NOT NULL,
    tspPayMonth integer,
    tspPayDay integer,
    tsbMarkDate timestamp,
    tsbMarkUnitNo varchar(10),
    tsbMarkUserNo varchar(20),
    tsbWorkUnitNo varchar(10),
    tsbWorkUserNo varchar(20),
    tsbMoney numeric(14, 0),
    tsbMemo varchar(200),
    tsbSubMemo varchar(200),
    tsbPassFlag varchar(1),
    tsbPassUser varchar(20),
    tsbPassDTime timestamp,
    tsbCreateDTime timestamp,
    tsbCreateUser varchar(20),
    tsbModifyDTime timestamp,
    tsbModifyUser varchar(20),
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo, tsbPayYear, tsbPayNo)
);

CREATE TABLE tsbPayDtl (
    tsbYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbApplySeq integer NOT NULL,
    tsbDecideNo integer NOT NULL,
    tsbDecideSeq integer NOT NULL,
    tsbPayYear integer NOT NULL,
    tsbPayNo integer NOT NULL,
    tsbOutlayYear integer,
    tsbOutlayCode varchar(20),
    tsbPlanCode varchar(20),
    tsbBgtSourceCode varchar(10),
    tsbBgtDepCode varchar(10),
    tsbAccKind varchar(10),
    tsbFinalKind varchar(1),
    tsbFinalDate timestamp,
    tsbMoney numeric(14, 0),
    tsbEstimateMoney numeric(14, 0),
    tsbFee numeric(14, 0),
    tsbPreMoney numeric(14, 0),
    tsbCash numeric(14, 0),
    tsbPayeeNo varchar(20),
    tsbPayeeName varchar(100),
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo, tsbApplySeq, tsbDecideSeq, tsbPayYear, tsbPayNo)
);

-- 會計系統介面檔
CREATE TABLE accRemitData (
    tsbPayYear integer NOT NULL,
    tsbApplyNo integer NOT NULL,
    tsbDecideNo integer NOT NULL,
    tsbPayNo integer NOT NULL,
    tsbApplySeq integer NOT NULL,
    tsbPlanCode varchar(20),
    tsbOutlayCode varchar(20),
    tsbPayeeNo varchar(20),
    tsbPayeeName varchar(100),
    tsbMoney numeric(14, 0)
);
