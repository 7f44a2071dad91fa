-- SQLite schema of the Event Attendance database. The program runs it once to create a new
-- database file. Every key column comes first, as the multi-mapping queries split rows on it.
CREATE TABLE userInfo (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    UserName TEXT,
    Password TEXT,
    UserKey TEXT
);

CREATE TABLE department (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    Description TEXT
);

CREATE TABLE tag (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    Description TEXT,
    Active INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE attendee (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    FirstName TEXT,
    LastName TEXT,
    Company TEXT,
    Photo TEXT,
    DepartmentID INTEGER,
    BadgeID TEXT,
    AttendeeID TEXT,
    EmailAddress TEXT,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    CreatedOn DATETIME
);

CREATE TABLE attendeeTag (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    AttendeeID INTEGER NOT NULL,
    TagID INTEGER NOT NULL
);

CREATE TABLE recurrencePattern (
    ID INTEGER PRIMARY KEY,
    RecurrencePattern TEXT NOT NULL
);

INSERT INTO recurrencePattern (ID, RecurrencePattern) VALUES (1, 'Daily');
INSERT INTO recurrencePattern (ID, RecurrencePattern) VALUES (2, 'Weekly');
INSERT INTO recurrencePattern (ID, RecurrencePattern) VALUES (3, 'Monthly');
INSERT INTO recurrencePattern (ID, RecurrencePattern) VALUES (4, 'Yearly');

CREATE TABLE event (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    EventName TEXT,
    Description TEXT,
    Location TEXT,
    Organizer TEXT,
    Speaker TEXT,
    Status TEXT,
    StartDate DATETIME,
    EndDate DATETIME,
    EndByDate DATETIME,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    IsAllDayEvent BOOLEAN NOT NULL DEFAULT 0,
    AllowCheckout BOOLEAN NOT NULL DEFAULT 0,
    IsRecurringEvent BOOLEAN NOT NULL DEFAULT 0,
    IsEndAfterOccurrences BOOLEAN NOT NULL DEFAULT 0,
    RecurrencePatternID INTEGER,
    RecurringTypeID INTEGER,
    RepeateAfter INTEGER NOT NULL DEFAULT 1,
    EndAfterOccurrences INTEGER NOT NULL DEFAULT 0,
    LoginTime INTEGER,
    DepartmentID INTEGER,
    IsOnDateOfEachMonth BOOLEAN NOT NULL DEFAULT 0,
    DaysOfWeek TEXT,
    AllowGuest BOOLEAN NOT NULL DEFAULT 0,
    PrintReceipt BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE eventTag (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    EventId INTEGER NOT NULL,
    TagId INTEGER NOT NULL
);

CREATE TABLE eventSchedule (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    EventID INTEGER NOT NULL,
    StartTime DATETIME NOT NULL,
    EndTime DATETIME NOT NULL
);

CREATE TABLE eventAttendance (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    EventID INTEGER NOT NULL,
    AttendeeID INTEGER NOT NULL,
    EventScheduleID INTEGER NOT NULL,
    TimeIn DATETIME,
    TimeOut DATETIME
);

CREATE TABLE eventGuestAttendence (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    HostAttendeeID INTEGER NOT NULL,
    EventID INTEGER NOT NULL,
    EventScheduleID INTEGER NOT NULL,
    EventAttendenceId INTEGER NOT NULL,
    FirstName TEXT,
    LastName TEXT,
    EmailAddress TEXT,
    CreatedOn DATETIME
);
