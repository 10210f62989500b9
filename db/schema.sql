-- Database schema of the college administration site, in the dialect of SQL Server (T-SQL).
-- Every table and column that the SQL of the project reads or writes, loaded through the SQL Server stand-in.
-- Slot columns mon1 .. sun10 (day key and hour) hold subjectno-staffcode-...-type entries.

-- Login (Default.aspx): user name and password, session keys usercode, group_code, collegecode.
create table UserMaster (
    user_code int,
    user_id varchar(50),
    password varchar(50),
    full_name nvarchar(100),
    group_code int,
    college_code int
);

-- College details: college name for the print control, sendsms mails from massemail/masspwd.
create table collinfo (
    college_code int,
    collname nvarchar(200),
    massemail varchar(100),
    masspwd varchar(100)
);

-- Courses of a college (class filter degree list, clash check, SMS degree text).
create table Course (
    course_id int,
    course_name nvarchar(100),
    college_code int
);

-- Departments (class filter branch names, SMS degree text dept_acronym).
create table Department (
    dept_code int,
    dept_name nvarchar(100),
    dept_acronym varchar(30),
    college_code int
);

-- Degrees (branches) of a course: class filter, clash check, free staff grid (Exam_System, First_Year_Nonsemester).
create table Degree (
    degree_code int,
    course_id int,
    dept_code int,
    college_code int,
    Acronym varchar(30),
    Exam_System varchar(30),
    First_Year_Nonsemester bit
);

-- Students of a class: class filter, subject choices, clash check, absentee report.
create table Registration (
    roll_no varchar(30),
    stud_name nvarchar(100),
    batch_year int,
    degree_code int,
    current_semester int,
    sections varchar(10),
    college_code int,
    cc bit,
    delflag bit,
    exam_flag varchar(20)
);

-- Semester dates and starting day order of a class (Go, Save, Remove, findday, free staff grid).
create table seminfo (
    batch_year int,
    degree_code int,
    semester int,
    start_date datetime,
    end_date datetime,
    starting_dayorder int
);

-- Hours per day, weekday (schorder<>0) or day-order mode, number of days, hours of the first half day.
create table PeriodAttndSchedule (
    degree_code int,
    semester int,
    No_of_hrs_per_day int,
    schorder int,
    nodays int,
    no_of_hrs_I_half_day int
);

-- Holidays of a class: full day (halforfull 0) or half day (halforfull 1 with morning/evening), read by Go, free staff grid, findday, absentee report.
create table holidaystudents (
    holiday_date datetime,
    holiday_desc nvarchar(100),
    degree_code int,
    semester int,
    halforfull bit,
    morning bit,
    evening bit
);

-- Date ranges whose day order is taken as given (Go, consider list).
create table tbl_consider_day_order (
    batch_year int,
    degree_code int,
    semester int,
    From_Date datetime,
    To_Date datetime,
    Reason nvarchar(200)
);

-- Syllabus of a class (subject tree, clash check, free staff grid).
create table syllabus_master (
    syll_code int,
    batch_year int,
    degree_code int,
    semester int,
    syllabus_year int
);

-- Subject types of a syllabus, with their lab and elective flags.
create table sub_sem (
    subtype_no int,
    syll_code int,
    subject_type nvarchar(100),
    Lab bit,
    Elective bit
);

-- Subjects (subject tree, acronyms in the weekly timetable, SMS subject codes).
create table subject (
    subject_no int,
    subject_name nvarchar(200),
    subject_code varchar(30),
    acronym varchar(30),
    subtype_no int,
    syll_code int,
    practicalPair int
);

-- Staff.
create table staffmaster (
    staff_code varchar(20),
    staff_name nvarchar(100),
    appl_no int,
    college_code int
);

-- Staff application details: mobile number, sex, e-mail (SMS and mail notices).
create table staff_appl_master (
    appl_no int,
    college_code int,
    per_mobileno varchar(20),
    sex varchar(10),
    email varchar(100)
);

-- Staff assigned to a subject for a batch and section.
create table staff_selector (
    staff_code varchar(20),
    subject_no int,
    batch_year int,
    sections varchar(10)
);

-- Settings Alternatesms, Time Table Alert Rights, schedule_lock (per usercode or group_code).
create table Master_Settings (
    settings varchar(100),
    value varchar(100),
    usercode int,
    group_code int
);

-- The college SMS user id, with the sender id and password of that SMS account (DAccess2.GetUserapi).
create table Track_Value (
    college_code int,
    SMS_User_ID varchar(50),
    SMS_SenderID varchar(50),
    SMS_Password varchar(50)
);

-- One row per number an SMS was sent to (smsreport, DAccess2.send_sms).
create table smsdeliverytrackmaster (
    mobilenos varchar(20),
    groupmessageid varchar(100),
    message nvarchar(1000),
    college_code int,
    isstaff bit,
    date datetime,
    sender_id int
);

-- Class timetable versions (TT_date) of a class.
create table TT_ClassTimetable (
    TT_ClassPK int,
    TT_colCode int,
    TT_degCode int,
    TT_batchyear int,
    TT_sem int,
    TT_sec varchar(10),
    TT_date datetime,
    TT_name nvarchar(100)
);

-- Periods of a class timetable: day (TT_Day_Dayorder key), hour, subject, staff, room.
create table TT_ClassTimetableDet (
    TT_ClassFk int,
    TT_Day int,
    TT_Hour int,
    TT_subno int,
    TT_staffcode varchar(20),
    TT_Room int
);

-- Altered periods of a class on a date (Save writes, Remove deletes, Go reads).
create table TT_AlterTimetableDet (
    TT_AlterDetPK int identity(1,1),
    TT_ClassFK int,
    TT_AlterDate datetime,
    TT_Day int,
    TT_Hour int,
    TT_subno int,
    TT_staffcode varchar(20),
    TT_Room int
);

-- Day names (Monday .. Sunday) and their keys.
create table TT_Day_Dayorder (
    TT_Day_DayorderPK int,
    Daydiscription varchar(20)
);

-- Rooms.
create table Room_Detail (
    roompk int,
    room_name nvarchar(100)
);

-- Weekly timetable of a class from FromDate (SMS regular staff, clash check, free staff grid).
create table Semester_Schedule (
    batch_year int,
    degree_code int,
    semester int,
    sections varchar(10),
    FromDate datetime,
    ttname nvarchar(100),
    lastrec bit,
    mon1 nvarchar(1000), mon2 nvarchar(1000), mon3 nvarchar(1000), mon4 nvarchar(1000), mon5 nvarchar(1000), mon6 nvarchar(1000), mon7 nvarchar(1000), mon8 nvarchar(1000), mon9 nvarchar(1000), mon10 nvarchar(1000),
    tue1 nvarchar(1000), tue2 nvarchar(1000), tue3 nvarchar(1000), tue4 nvarchar(1000), tue5 nvarchar(1000), tue6 nvarchar(1000), tue7 nvarchar(1000), tue8 nvarchar(1000), tue9 nvarchar(1000), tue10 nvarchar(1000),
    wed1 nvarchar(1000), wed2 nvarchar(1000), wed3 nvarchar(1000), wed4 nvarchar(1000), wed5 nvarchar(1000), wed6 nvarchar(1000), wed7 nvarchar(1000), wed8 nvarchar(1000), wed9 nvarchar(1000), wed10 nvarchar(1000),
    thu1 nvarchar(1000), thu2 nvarchar(1000), thu3 nvarchar(1000), thu4 nvarchar(1000), thu5 nvarchar(1000), thu6 nvarchar(1000), thu7 nvarchar(1000), thu8 nvarchar(1000), thu9 nvarchar(1000), thu10 nvarchar(1000),
    fri1 nvarchar(1000), fri2 nvarchar(1000), fri3 nvarchar(1000), fri4 nvarchar(1000), fri5 nvarchar(1000), fri6 nvarchar(1000), fri7 nvarchar(1000), fri8 nvarchar(1000), fri9 nvarchar(1000), fri10 nvarchar(1000),
    sat1 nvarchar(1000), sat2 nvarchar(1000), sat3 nvarchar(1000), sat4 nvarchar(1000), sat5 nvarchar(1000), sat6 nvarchar(1000), sat7 nvarchar(1000), sat8 nvarchar(1000), sat9 nvarchar(1000), sat10 nvarchar(1000),
    sun1 nvarchar(1000), sun2 nvarchar(1000), sun3 nvarchar(1000), sun4 nvarchar(1000), sun5 nvarchar(1000), sun6 nvarchar(1000), sun7 nvarchar(1000), sun8 nvarchar(1000), sun9 nvarchar(1000), sun10 nvarchar(1000)
);

-- Alterations of a class on a date, all alteration columns merged (Save, Remove, free staff grid).
create table Alternate_schedule (
    batch_year int,
    degree_code int,
    semester int,
    sections varchar(10),
    FromDate datetime,
    TTName nvarchar(100),
    lastrec bit,
    mon1 nvarchar(1000), mon2 nvarchar(1000), mon3 nvarchar(1000), mon4 nvarchar(1000), mon5 nvarchar(1000), mon6 nvarchar(1000), mon7 nvarchar(1000), mon8 nvarchar(1000), mon9 nvarchar(1000), mon10 nvarchar(1000),
    tue1 nvarchar(1000), tue2 nvarchar(1000), tue3 nvarchar(1000), tue4 nvarchar(1000), tue5 nvarchar(1000), tue6 nvarchar(1000), tue7 nvarchar(1000), tue8 nvarchar(1000), tue9 nvarchar(1000), tue10 nvarchar(1000),
    wed1 nvarchar(1000), wed2 nvarchar(1000), wed3 nvarchar(1000), wed4 nvarchar(1000), wed5 nvarchar(1000), wed6 nvarchar(1000), wed7 nvarchar(1000), wed8 nvarchar(1000), wed9 nvarchar(1000), wed10 nvarchar(1000),
    thu1 nvarchar(1000), thu2 nvarchar(1000), thu3 nvarchar(1000), thu4 nvarchar(1000), thu5 nvarchar(1000), thu6 nvarchar(1000), thu7 nvarchar(1000), thu8 nvarchar(1000), thu9 nvarchar(1000), thu10 nvarchar(1000),
    fri1 nvarchar(1000), fri2 nvarchar(1000), fri3 nvarchar(1000), fri4 nvarchar(1000), fri5 nvarchar(1000), fri6 nvarchar(1000), fri7 nvarchar(1000), fri8 nvarchar(1000), fri9 nvarchar(1000), fri10 nvarchar(1000),
    sat1 nvarchar(1000), sat2 nvarchar(1000), sat3 nvarchar(1000), sat4 nvarchar(1000), sat5 nvarchar(1000), sat6 nvarchar(1000), sat7 nvarchar(1000), sat8 nvarchar(1000), sat9 nvarchar(1000), sat10 nvarchar(1000),
    sun1 nvarchar(1000), sun2 nvarchar(1000), sun3 nvarchar(1000), sun4 nvarchar(1000), sun5 nvarchar(1000), sun6 nvarchar(1000), sun7 nvarchar(1000), sun8 nvarchar(1000), sun9 nvarchar(1000), sun10 nvarchar(1000)
);

-- Alterations of a class on a date, one row per alteration column No_of_Alter (Save, Remove).
create table tbl_alter_schedule_Details (
    batch_year int,
    degree_code int,
    semester int,
    sections varchar(10),
    FromDate datetime,
    No_of_Alter int,
    TTName nvarchar(100),
    lastrec bit,
    mon1 nvarchar(1000), mon2 nvarchar(1000), mon3 nvarchar(1000), mon4 nvarchar(1000), mon5 nvarchar(1000), mon6 nvarchar(1000), mon7 nvarchar(1000), mon8 nvarchar(1000), mon9 nvarchar(1000), mon10 nvarchar(1000),
    tue1 nvarchar(1000), tue2 nvarchar(1000), tue3 nvarchar(1000), tue4 nvarchar(1000), tue5 nvarchar(1000), tue6 nvarchar(1000), tue7 nvarchar(1000), tue8 nvarchar(1000), tue9 nvarchar(1000), tue10 nvarchar(1000),
    wed1 nvarchar(1000), wed2 nvarchar(1000), wed3 nvarchar(1000), wed4 nvarchar(1000), wed5 nvarchar(1000), wed6 nvarchar(1000), wed7 nvarchar(1000), wed8 nvarchar(1000), wed9 nvarchar(1000), wed10 nvarchar(1000),
    thu1 nvarchar(1000), thu2 nvarchar(1000), thu3 nvarchar(1000), thu4 nvarchar(1000), thu5 nvarchar(1000), thu6 nvarchar(1000), thu7 nvarchar(1000), thu8 nvarchar(1000), thu9 nvarchar(1000), thu10 nvarchar(1000),
    fri1 nvarchar(1000), fri2 nvarchar(1000), fri3 nvarchar(1000), fri4 nvarchar(1000), fri5 nvarchar(1000), fri6 nvarchar(1000), fri7 nvarchar(1000), fri8 nvarchar(1000), fri9 nvarchar(1000), fri10 nvarchar(1000),
    sat1 nvarchar(1000), sat2 nvarchar(1000), sat3 nvarchar(1000), sat4 nvarchar(1000), sat5 nvarchar(1000), sat6 nvarchar(1000), sat7 nvarchar(1000), sat8 nvarchar(1000), sat9 nvarchar(1000), sat10 nvarchar(1000),
    sun1 nvarchar(1000), sun2 nvarchar(1000), sun3 nvarchar(1000), sun4 nvarchar(1000), sun5 nvarchar(1000), sun6 nvarchar(1000), sun7 nvarchar(1000), sun8 nvarchar(1000), sun9 nvarchar(1000), sun10 nvarchar(1000)
);

-- Subject (and lab batch) choices of students.
create table subjectChooser (
    roll_no varchar(30),
    semester int,
    subject_no int,
    subtype_no int,
    Batch varchar(20)
);

-- Subject choices of students for altered dates (Save).
create table subjectChooser_New (
    roll_no varchar(30),
    semester int,
    subject_no int,
    subtype_no int,
    Batch varchar(20),
    fromdate datetime,
    todate datetime
);

-- Lab batch allocation per day and hour of a timetable.
create table laballoc (
    batch_year int,
    degree_code int,
    semester int,
    sections varchar(10),
    subject_no int,
    Stu_Batch varchar(20),
    Day_Value varchar(10),
    Hour_Value int,
    Timetablename nvarchar(100)
);

-- Lab batch allocation for altered dates (Save).
create table laballoc_new (
    Batch_Year int,
    Degree_Code int,
    Semester int,
    Sections varchar(10),
    Subject_No int,
    Stu_Batch varchar(20),
    Day_Value varchar(10),
    Hour_Value int,
    fdate datetime,
    tdate datetime
);

-- Absentee report marks, one row per student, date and hour, mark 1..17 = position of the code in P A OD ML SOD NSS H NJ S L NCC HS PP SYOD COD OOD LA.
create table attendance_mark (
    roll_no varchar(30),
    att_date datetime,
    hour_no int,
    subject_no int,
    mark int
);
