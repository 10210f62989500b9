-- The login every test uses: admin / admin of college 13.
insert into UserMaster (user_code, user_id, password, full_name, group_code, college_code) values (1, 'admin', 'admin', 'Administrator', 0, 13);
