-- Alternate schedule page (tests/AlterScheduleTests.cs): college 13, course 61 (B.E), branches 610 (CSE, the class
-- altered) and 611 (ECE, where staff ST64 teaches Monday hour 1), batch 2025, semester 3, section A, 4 hours a day,
-- weekday timetable. Semester 01/01/2026 to 31/12/2030. Holiday Wed 03/03/2027. A saved alteration Tue 02/03/2027
-- (shown by Go) and Mon 22/03/2027 (removed by a test). The day orders are Monday to Saturday: the college has no
-- Sunday row.
insert into collinfo (college_code, collname) select 13, 'Model College of Engineering' where not exists (select 1 from collinfo where college_code = 13);
insert into TT_Day_Dayorder (TT_Day_DayorderPK, Daydiscription) select 1, 'Monday' where not exists (select 1 from TT_Day_Dayorder where TT_Day_DayorderPK = 1);
insert into TT_Day_Dayorder (TT_Day_DayorderPK, Daydiscription) select 2, 'Tuesday' where not exists (select 1 from TT_Day_Dayorder where TT_Day_DayorderPK = 2);
insert into TT_Day_Dayorder (TT_Day_DayorderPK, Daydiscription) select 3, 'Wednesday' where not exists (select 1 from TT_Day_Dayorder where TT_Day_DayorderPK = 3);
insert into TT_Day_Dayorder (TT_Day_DayorderPK, Daydiscription) select 4, 'Thursday' where not exists (select 1 from TT_Day_Dayorder where TT_Day_DayorderPK = 4);
insert into TT_Day_Dayorder (TT_Day_DayorderPK, Daydiscription) select 5, 'Friday' where not exists (select 1 from TT_Day_Dayorder where TT_Day_DayorderPK = 5);
insert into TT_Day_Dayorder (TT_Day_DayorderPK, Daydiscription) select 6, 'Saturday' where not exists (select 1 from TT_Day_Dayorder where TT_Day_DayorderPK = 6);

insert into Course (course_id, course_name, college_code) values (61, 'B.E', 13);
insert into Department (dept_code, dept_name, dept_acronym, college_code) values (61, 'Computer Science', 'CSE', 13);
insert into Department (dept_code, dept_name, dept_acronym, college_code) values (62, 'Electronics', 'ECE', 13);
insert into Degree (degree_code, course_id, dept_code, college_code, Acronym, Exam_System, First_Year_Nonsemester) values (610, 61, 61, 13, 'CSE', 'Semester', 0);
insert into Degree (degree_code, course_id, dept_code, college_code, Acronym, Exam_System, First_Year_Nonsemester) values (611, 61, 62, 13, 'ECE', 'Semester', 0);

insert into Registration (roll_no, stud_name, batch_year, degree_code, current_semester, sections, college_code, cc, delflag, exam_flag) values ('61001', 'Anand', 2025, 610, 3, 'A', 13, 0, 0, 'OK');
insert into Registration (roll_no, stud_name, batch_year, degree_code, current_semester, sections, college_code, cc, delflag, exam_flag) values ('61002', 'Banu', 2025, 610, 3, 'A', 13, 0, 0, 'OK');
insert into Registration (roll_no, stud_name, batch_year, degree_code, current_semester, sections, college_code, cc, delflag, exam_flag) values ('61101', 'Charles', 2025, 611, 3, 'A', 13, 0, 0, 'OK');

insert into seminfo (batch_year, degree_code, semester, start_date, end_date, starting_dayorder) values (2025, 610, 3, '2026-01-01', '2030-12-31', 1);
insert into seminfo (batch_year, degree_code, semester, start_date, end_date, starting_dayorder) values (2025, 611, 3, '2026-01-01', '2030-12-31', 1);
insert into PeriodAttndSchedule (degree_code, semester, No_of_hrs_per_day, schorder, nodays, no_of_hrs_I_half_day) values (610, 3, 4, 1, 6, 2);
insert into PeriodAttndSchedule (degree_code, semester, No_of_hrs_per_day, schorder, nodays, no_of_hrs_I_half_day) values (611, 3, 4, 1, 6, 2);
insert into holidaystudents (holiday_date, holiday_desc, degree_code, semester, halforfull, morning, evening) values ('2027-03-03', 'Founders Day', 610, 3, 0, 0, 0);

-- Syllabus: theory (611) and practical (612) subject types; 6105 has no staff.
insert into syllabus_master (syll_code, batch_year, degree_code, semester, syllabus_year) values (610, 2025, 610, 3, 2025);
insert into syllabus_master (syll_code, batch_year, degree_code, semester, syllabus_year) values (611, 2025, 611, 3, 2025);
insert into sub_sem (subtype_no, syll_code, subject_type, Lab, Elective) values (611, 610, 'Theory', 0, 0);
insert into sub_sem (subtype_no, syll_code, subject_type, Lab, Elective) values (612, 610, 'Practical', 1, 0);
insert into sub_sem (subtype_no, syll_code, subject_type, Lab, Elective) values (613, 611, 'Theory', 0, 0);
insert into subject (subject_no, subject_name, subject_code, acronym, subtype_no, syll_code, practicalPair) values (6101, 'Data Structures', 'CS301', 'DS', 611, 610, 0);
insert into subject (subject_no, subject_name, subject_code, acronym, subtype_no, syll_code, practicalPair) values (6102, 'Operating Systems', 'CS302', 'OS', 611, 610, 0);
insert into subject (subject_no, subject_name, subject_code, acronym, subtype_no, syll_code, practicalPair) values (6103, 'Networks', 'CS303', 'CN', 611, 610, 0);
insert into subject (subject_no, subject_name, subject_code, acronym, subtype_no, syll_code, practicalPair) values (6104, 'DS Lab', 'CS304', 'DSL', 612, 610, 0);
insert into subject (subject_no, subject_name, subject_code, acronym, subtype_no, syll_code, practicalPair) values (6105, 'Library', 'CS305', 'LIB', 611, 610, 0);
insert into subject (subject_no, subject_name, subject_code, acronym, subtype_no, syll_code, practicalPair) values (6111, 'Signals', 'EC301', 'SIG', 613, 611, 0);

insert into staff_appl_master (appl_no, college_code, per_mobileno, sex, email) values (6101, 13, '9000061001', 'Male', 'arun@example.org');
insert into staff_appl_master (appl_no, college_code, per_mobileno, sex, email) values (6102, 13, '9000061002', 'Male', 'bala@example.org');
insert into staff_appl_master (appl_no, college_code, per_mobileno, sex, email) values (6103, 13, '9000061003', 'Female', 'chitra@example.org');
insert into staff_appl_master (appl_no, college_code, per_mobileno, sex, email) values (6104, 13, '9000061004', 'Female', 'devi@example.org');
insert into staffmaster (staff_code, staff_name, appl_no, college_code) values ('ST61', 'Arun', 6101, 13);
insert into staffmaster (staff_code, staff_name, appl_no, college_code) values ('ST62', 'Bala', 6102, 13);
insert into staffmaster (staff_code, staff_name, appl_no, college_code) values ('ST63', 'Chitra', 6103, 13);
insert into staffmaster (staff_code, staff_name, appl_no, college_code) values ('ST64', 'Devi', 6104, 13);
insert into staff_selector (staff_code, subject_no, batch_year, sections) values ('ST61', 6101, 2025, 'A');
insert into staff_selector (staff_code, subject_no, batch_year, sections) values ('ST64', 6101, 2025, 'A');
insert into staff_selector (staff_code, subject_no, batch_year, sections) values ('ST62', 6102, 2025, 'A');
insert into staff_selector (staff_code, subject_no, batch_year, sections) values ('ST63', 6103, 2025, 'A');
insert into staff_selector (staff_code, subject_no, batch_year, sections) values ('ST61', 6104, 2025, 'A');
insert into staff_selector (staff_code, subject_no, batch_year, sections) values ('ST64', 6111, 2025, 'A');

-- Students' subject choices (copied for the altered date when Save hands a period to that subject).
insert into subjectChooser (roll_no, semester, subject_no, subtype_no, Batch) values ('61001', 3, 6102, 611, '');
insert into subjectChooser (roll_no, semester, subject_no, subtype_no, Batch) values ('61002', 3, 6102, 611, '');

-- Class timetable of 610-A from 01/01/2026, every day Monday to Saturday: DS/ST61, OS/ST62, CN/ST63, DS Lab/ST61.
insert into TT_ClassTimetable (TT_ClassPK, TT_colCode, TT_degCode, TT_batchyear, TT_sem, TT_sec, TT_date, TT_name) values (610, 13, 610, 2025, 3, 'A', '2026-01-01', 'CSE3A');
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, 1, 1, 6101, 'ST61', 0), (610, 1, 2, 6102, 'ST62', 0), (610, 1, 3, 6103, 'ST63', 0), (610, 1, 4, 6104, 'ST61', 0);
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, 2, 1, 6101, 'ST61', 0), (610, 2, 2, 6102, 'ST62', 0), (610, 2, 3, 6103, 'ST63', 0), (610, 2, 4, 6104, 'ST61', 0);
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, 3, 1, 6101, 'ST61', 0), (610, 3, 2, 6102, 'ST62', 0), (610, 3, 3, 6103, 'ST63', 0), (610, 3, 4, 6104, 'ST61', 0);
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, 4, 1, 6101, 'ST61', 0), (610, 4, 2, 6102, 'ST62', 0), (610, 4, 3, 6103, 'ST63', 0), (610, 4, 4, 6104, 'ST61', 0);
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, 5, 1, 6101, 'ST61', 0), (610, 5, 2, 6102, 'ST62', 0), (610, 5, 3, 6103, 'ST63', 0), (610, 5, 4, 6104, 'ST61', 0);
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, 6, 1, 6101, 'ST61', 0), (610, 6, 2, 6102, 'ST62', 0), (610, 6, 3, 6103, 'ST63', 0), (610, 6, 4, 6104, 'ST61', 0);

-- A second version of 610-A's timetable from Thu 01/07/2027 (its date sorts after 11/11/2027 as text): the same week
-- but for Thursday hour 1, CN/ST63.
insert into TT_ClassTimetable (TT_ClassPK, TT_colCode, TT_degCode, TT_batchyear, TT_sem, TT_sec, TT_date, TT_name) values (615, 13, 610, 2025, 3, 'A', '2027-07-01', 'CSE3A ''27');
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room)
select 615, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room from TT_ClassTimetableDet where TT_ClassFk = 610 and not (TT_Day = 4 and TT_Hour = 1);
insert into TT_ClassTimetableDet (TT_ClassFk, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (615, 4, 1, 6103, 'ST63', 0);

-- The same weekly timetable as slot values "subjectno-staffcode-type" (clash check, free staff); 611-A has ST64 on Monday hour 1.
insert into Semester_Schedule (batch_year, degree_code, semester, sections, FromDate, ttname, lastrec,
    mon1, mon2, mon3, mon4, tue1, tue2, tue3, tue4, wed1, wed2, wed3, wed4, thu1, thu2, thu3, thu4, fri1, fri2, fri3, fri4, sat1, sat2, sat3, sat4)
values (2025, 610, 3, 'A', '2026-01-01', 'CSE3A', 1,
    '6101-ST61-S', '6102-ST62-S', '6103-ST63-S', '6104-ST61-L', '6101-ST61-S', '6102-ST62-S', '6103-ST63-S', '6104-ST61-L',
    '6101-ST61-S', '6102-ST62-S', '6103-ST63-S', '6104-ST61-L', '6101-ST61-S', '6102-ST62-S', '6103-ST63-S', '6104-ST61-L',
    '6101-ST61-S', '6102-ST62-S', '6103-ST63-S', '6104-ST61-L', '6101-ST61-S', '6102-ST62-S', '6103-ST63-S', '6104-ST61-L');
insert into Semester_Schedule (batch_year, degree_code, semester, sections, FromDate, ttname, lastrec, mon1)
values (2025, 611, 3, 'A', '2026-01-01', 'ECE3A', 1, '6111-ST64-S');
-- An earlier draft of 610-A's schedule (superseded, lastrec 0) with Devi in Monday hour 1.
insert into Semester_Schedule (batch_year, degree_code, semester, sections, FromDate, ttname, lastrec, mon1)
values (2025, 610, 3, 'A', '2025-12-01', 'CSE3A', 0, '6101-ST64-S');

-- Saved alterations: Tue 02/03/2027 and Tue 09/03/2027 hour 1 to Networks/ST63; Mon 22/03/2027 hour 1 to Networks/ST63.
insert into TT_AlterTimetableDet (TT_ClassFK, TT_AlterDate, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, '2027-03-02', 2, 1, 6103, 'ST63', 0);
insert into TT_AlterTimetableDet (TT_ClassFK, TT_AlterDate, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, '2027-03-09', 2, 1, 6103, 'ST63', 0);
insert into TT_AlterTimetableDet (TT_ClassFK, TT_AlterDate, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, '2027-03-22', 1, 1, 6103, 'ST63', 0);
insert into tbl_alter_schedule_Details (batch_year, degree_code, semester, sections, FromDate, No_of_Alter, lastrec, mon1, mon2, mon3, mon4) values (2025, 610, 3, 'A', '2027-03-22', 1, 0, '6103-ST63-S', '', '', '');
insert into Alternate_schedule (batch_year, degree_code, semester, sections, FromDate, lastrec, mon1, mon2, mon3, mon4) values (2025, 610, 3, 'A', '2027-03-22', 0, '6103-ST63-S', '', '', '');
-- Mon 29/03/2027 hour 1 to Networks/ST63 (kept when a clashing change is cancelled).
insert into TT_AlterTimetableDet (TT_ClassFK, TT_AlterDate, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, '2027-03-29', 1, 1, 6103, 'ST63', 0);
insert into tbl_alter_schedule_Details (batch_year, degree_code, semester, sections, FromDate, No_of_Alter, lastrec, mon1, mon2, mon3, mon4) values (2025, 610, 3, 'A', '2027-03-29', 1, 0, '6103-ST63-S', '', '', '');
insert into Alternate_schedule (batch_year, degree_code, semester, sections, FromDate, lastrec, mon1, mon2, mon3, mon4) values (2025, 610, 3, 'A', '2027-03-29', 0, '6103-ST63-S', '', '', '');
-- Tue 11/05/2027 is a considered day (Sports Day) with a saved alteration of hour 1.
insert into tbl_consider_day_order (batch_year, degree_code, semester, From_Date, To_Date, Reason) values (2025, 610, 3, '2027-05-11', '2027-05-11', 'Sports Day');
insert into TT_AlterTimetableDet (TT_ClassFK, TT_AlterDate, TT_Day, TT_Hour, TT_subno, TT_staffcode, TT_Room) values (610, '2027-05-11', 2, 1, 6103, 'ST63', 0);
-- Students' choices left for Mon 19/04/2027 by an alteration that was removed (a save of that date clears them).
insert into subjectChooser_New (roll_no, semester, subject_no, subtype_no, Batch, fromdate, todate) values ('61001', 3, 6102, 611, '', '2027-04-19', '2027-04-19'), ('61002', 3, 6102, 611, '', '2027-04-19', '2027-04-19');
-- Other classes' alterations: ECE 611-A hands Monday 26/04/2027 hour 1 to Bala (ST62); a first-year class (degree
-- 613, first year not by semester) hands Monday 07/06/2027 hour 1 to Bala too.
insert into Alternate_schedule (batch_year, degree_code, semester, sections, FromDate, lastrec, mon1) values (2025, 611, 3, 'A', '2027-04-26', 0, '6111-ST62-S');
insert into Department (dept_code, dept_name, dept_acronym, college_code) values (64, 'General', 'GEN', 13);
insert into Degree (degree_code, course_id, dept_code, college_code, Acronym, Exam_System, First_Year_Nonsemester) values (613, 61, 64, 13, 'GEN', 'Semester', 1);
insert into Registration (roll_no, stud_name, batch_year, degree_code, current_semester, sections, college_code, cc, delflag, exam_flag) values ('61301', 'Ezhil', 2026, 613, 1, 'A', 13, 0, 0, 'OK');
insert into Alternate_schedule (batch_year, degree_code, semester, sections, FromDate, lastrec, mon1) values (2026, 613, 1, 'A', '2027-06-07', 0, '6131-ST62-S');
