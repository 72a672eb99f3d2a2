-- Stand-in for the SQL Server catalogue database: the schema the stand-in gives a new SQLite file.
-- Column types are SQL Server's; SQLite stores bigint and int as integers.
CREATE TABLE [Group] (
    Id bigint NOT NULL PRIMARY KEY,
    Name nvarchar(255) NULL,
    Description nvarchar(1000) NULL,
    Version int NOT NULL);
CREATE TABLE Subgroup (
    Id bigint NOT NULL PRIMARY KEY,
    GroupId bigint NOT NULL REFERENCES [Group] (Id),
    ParentId bigint NULL REFERENCES Subgroup (Id),
    Name nvarchar(255) NULL,
    Description nvarchar(1000) NULL,
    Version int NOT NULL);
CREATE TABLE SubgroupParameter (
    Id bigint NOT NULL PRIMARY KEY,
    SubgroupId bigint NOT NULL REFERENCES Subgroup (Id),
    ParameterId uniqueidentifier NULL,
    Name nvarchar(255) NULL,
    Value nvarchar(4000) NULL,
    ValueType int NOT NULL,
    RevitGroupId int NOT NULL,
    InstanceType int NOT NULL);
-- SQL Server's sequences GroupIdSeq and SubGroupParameterIdSeq: one row each, with the last value given out.
CREATE TABLE Sequences (
    Name nvarchar(128) NOT NULL PRIMARY KEY,
    Value bigint NOT NULL);
