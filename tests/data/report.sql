-- Absentee report (AttendanceMOD/AbsenteeRt.aspx): class batch 2019, B.Sc (course 70) Physics (degree 701), semester 5,
-- section A with three students (R7013 debarred, R7014 in section B), 4 hours a day (2 in the first half),
-- two subjects, a full-day holiday on 9 Jan 2030 and a morning holiday on 10 Jan 2030. Tests insert their own marks.
insert into Course (course_id, course_name, college_code) values (70, 'B.Sc', 13);
insert into Department (dept_code, dept_name, dept_acronym, college_code) values (70, 'Physics', 'PHY', 13);
insert into Degree (degree_code, course_id, dept_code, college_code, Acronym) values (701, 70, 70, 13, 'PHY');
insert into seminfo (batch_year, degree_code, semester, start_date, end_date) values (2019, 701, 5, '2029-12-01', '2030-04-30');
insert into Registration (roll_no, stud_name, batch_year, degree_code, current_semester, sections, college_code, cc, delflag, exam_flag) values
  ('R7010', 'Anu', 2019, 701, 5, 'A', 13, 0, 0, 'OK'),
  ('R7011', 'Bala', 2019, 701, 5, 'A', 13, 0, 0, 'OK'),
  ('R7012', 'Chitra', 2019, 701, 5, 'A', 13, 0, 0, 'OK'),
  ('R7013', 'Deepa', 2019, 701, 5, 'A', 13, 0, 0, 'Debar'),
  ('R7014', 'Ezhil', 2019, 701, 5, 'B', 13, 0, 0, 'OK');
insert into PeriodAttndSchedule (degree_code, semester, No_of_hrs_per_day, no_of_hrs_I_half_day) values (701, 5, 4, 2);
insert into holidaystudents (holiday_date, holiday_desc, degree_code, semester, halforfull, morning, evening) values
  ('2030-01-09', 'Pongal', 701, 5, 0, 0, 0),
  ('2030-01-10', 'Local', 701, 5, 1, 1, 0);
insert into syllabus_master (syll_code, batch_year, degree_code, semester, syllabus_year) values (701, 2019, 701, 5, 2019);
insert into subject (subject_no, subject_name, subject_code, subtype_no, syll_code) values
  (7011, 'Optics', 'PH501', 1, 701),
  (7012, 'Mechanics', 'PH502', 1, 701);
