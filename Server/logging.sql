-- A current (1.1) log database of the Logging Server. Its build runs this with sqlite3 into
-- logging.mdb in the output folder when there is none, then sets the overflow folder to that
-- folder. Rows are read by position: keep the column order; the expiration rows are, in order,
-- the fault, general and call groups, the security rows the logging server and network controller.
CREATE TABLE [Configured Systems] (
	[Enabled] BIT NOT NULL,
	[System Name] VARCHAR(50) NOT NULL PRIMARY KEY,
	[System Name or IP Address] VARCHAR(50));

CREATE TABLE [Logging Expiration] (
	[Event Period] INT,
	[Event Period Unit] INT,
	[Event Overflow File] BIT,
	[Overflow File Folder] VARCHAR(128),
	[Overflow File Critical Size] INT,
	[ID] INT NOT NULL PRIMARY KEY);
INSERT INTO [Logging Expiration] VALUES (1, 0, 1, '.', 1000, 0);
INSERT INTO [Logging Expiration] VALUES (1, 0, 1, '.', 1000, 1);
INSERT INTO [Logging Expiration] VALUES (1, 0, 1, '.', 1000, 2);

CREATE TABLE [Security] (
	[User Name] VARCHAR(32),
	[Password] VARCHAR(128),
	[ID] INT NOT NULL PRIMARY KEY);
INSERT INTO [Security] VALUES ('', '', 0);
INSERT INTO [Security] VALUES ('', '', 1);

CREATE TABLE [General Events] (
	[System Name] VARCHAR(50) NOT NULL,
	[Event Type] VARCHAR(80) NOT NULL,
	[Event Time] DATETIME NOT NULL,
	[Event Originator] VARCHAR(50),
	[Extra Information] TEXT,
	[ID] INT NOT NULL,
	PRIMARY KEY ([System Name], [Event Time], [ID]));

CREATE TABLE [Call Events] (
	[System Name] VARCHAR(50) NOT NULL,
	[Event Type] VARCHAR(80) NOT NULL,
	[CallID] INT,
	[Event Time] DATETIME NOT NULL,
	[Event Originator] VARCHAR(50),
	[Extra Information] TEXT,
	[ID] INT NOT NULL,
	PRIMARY KEY ([System Name], [Event Time], [ID]));

CREATE TABLE [Fault Events] (
	[System Name] VARCHAR(50) NOT NULL,
	[Status] VARCHAR(50) NOT NULL,
	[Event Type] VARCHAR(100) NOT NULL,
	[Event Time] DATETIME NOT NULL,
	[Event Originator] VARCHAR(50),
	[Acknowledge Time] DATETIME,
	[Acknowledge Originator] VARCHAR(50),
	[Resolve Time] DATETIME,
	[Resolve Originator] VARCHAR(50),
	[Reset Time] DATETIME,
	[Reset Originator] VARCHAR(50),
	[Extra Information] TEXT,
	[ID] INT NOT NULL,
	[Updated] BIT,
	PRIMARY KEY ([System Name], [Event Time], [ID]));

CREATE TABLE [Database Version] (
	[Database Version] VARCHAR(10));
INSERT INTO [Database Version] VALUES ('1.1');
