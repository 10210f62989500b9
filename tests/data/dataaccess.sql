-- SMS and mail notices (tests/DataAccessTests.cs) for the class of alter.sql (college 13): alteration SMS on, the
-- college's SMS account and mail sender.
insert into Master_Settings (settings, value, usercode, group_code) values ('Alternatesms', '1', 0, 0);
insert into Track_Value (college_code, SMS_User_ID, SMS_SenderID, SMS_Password) values (13, 'college13', 'MODELC', 'smspw');
update collinfo set massemail = 'notices@modelcollege.example', masspwd = 'mailpw' where college_code = 13;

-- A day-order class (schorder 0) of course 61: branch 612 (MECH), batch 2025, sem 3, section A, 2 hours a day,
-- 3 day orders from Mon 01/03/2027 (day order 1); Tue 02/03/2027 a full-day holiday. Day order 1 DS/ST61,
-- 2 OS/ST62, 3 Networks/ST63 (TT_Day 1..3).
insert into Department (dept_code, dept_name, dept_acronym, college_code) values (63, 'Mechanical', 'MECH', 13);
insert into Degree (degree_code, course_id, dept_code, college_code, Acronym, Exam_System, First_Year_Nonsemester) values (612, 61, 63, 13, 'MECH', 'Semester', 0);
insert into Registration (roll_no, stud_name, batch_year, degree_code, current_semester, sections, college_code, cc, delflag, exam_flag) values ('61201', 'Dinesh', 2025, 612, 3, 'A', 13, 0, 0, 'OK');
insert into seminfo (batch_year, degree_code, semester, start_date, end_date, starting_dayorder) values (2025, 612, 3, '2027-03-01', '2027-06-30', 1);
insert into PeriodAttndSchedule (degree_code, semester, No_of_hrs_per_day, schorder, nodays, no_of_hrs_I_half_day) values (612, 3, 2, 0, 3, 1);
insert into holidaystudents (holiday_date, holiday_desc, degree_code, semester, halforfull, morning, evening) values ('2027-03-02', 'Pongal', 612, 3, 0, 0, 0);
insert into TT_ClassTimetable (TT_ClassPK, TT_colCode, TT_degCode, TT_batchyear, TT_sem, TT_sec, TT_date, TT_name) values (612, 13, 612, 2025, 3, 'A', '2027-03-01', 'MECH3A');
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (612, 1, 1, 6101, 'ST61', 0), (612, 1, 2, 6101, 'ST61', 0),
    (612, 2, 1, 6102, 'ST62', 0), (612, 2, 2, 6102, 'ST62', 0), (612, 3, 1, 6103, 'ST63', 0), (612, 3, 2, 6103, 'ST63', 0);
