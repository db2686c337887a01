INSERT INTO user_mstr VALUES (7, 'jdoe', 'ENC-secret', 'Jane', 'Doe', 'Q', 'N', 1);
INSERT INTO user_mstr VALUES (10, 'nurse', 'ENC-nurse', 'Nora', 'Nurse', NULL, 'N', 0);
INSERT INTO user_group_xref VALUES (10, 2);
INSERT INTO user_mstr VALUES (8, 'gone', 'ENC-gone', 'Old', 'User', NULL, 'Y', 0);
INSERT INTO enterprise VALUES ('00001', 'North Health', 'N');
INSERT INTO enterprise VALUES ('00002', 'Closed Health', 'Y');
INSERT INTO practice (practice_id, enterprise_id, practice_name, delete_ind) VALUES ('0001', '00001', 'Main Street Clinic', 'N');
INSERT INTO practice (practice_id, enterprise_id, practice_name, delete_ind) VALUES ('0002', '00001', 'Lake Clinic', 'N');
INSERT INTO security_groups VALUES (1, '00001', '0001', 'Doctors');
INSERT INTO security_groups VALUES (2, '00001', '0001', 'Nurses');
INSERT INTO security_groups VALUES (3, '00002', '0009', 'Old');
INSERT INTO user_group_xref VALUES (7, 1);
INSERT INTO user_group_xref VALUES (7, 2);
INSERT INTO user_group_xref VALUES (7, 3);
INSERT INTO security_group_perms VALUES (1, 1, '10');
-- Group 1's UserAccess token 6 (status and department) grants the appointments item, position 68.
INSERT INTO security_group_perms VALUES (1, 2, ''), (1, 3, ''), (1, 4, ''), (1, 5, ''), (1, 6, ''), (1, 7, ''), (1, 8, ''), (1, 9, ''), (1, 10, '');
INSERT INTO security_group_perms VALUES (1, 11, hex(zeroblob(34)) || '1');
INSERT INTO security_group_perms VALUES (2, 1, '01');
INSERT INTO security_group_perms VALUES (2, 2, '8');
INSERT INTO location_mstr (location_id, location_name, delete_ind) VALUES ('11111111-0000-0000-0000-000000000001', 'Main Street', 'N');
INSERT INTO location_mstr (location_id, location_name, delete_ind) VALUES ('11111111-0000-0000-0000-000000000002', 'Annex', 'N');
INSERT INTO location_mstr (location_id, location_name, delete_ind) VALUES ('11111111-0000-0000-0000-000000000003', 'Closed Wing', 'Y');
INSERT INTO practice_location_xref VALUES ('0001', '11111111-0000-0000-0000-000000000002');
INSERT INTO provider_mstr (provider_id, first_name, last_name, middle_name, degree, description, delete_ind) VALUES ('22222222-0000-0000-0000-000000000001', 'Ann', 'Lee', '', 'MD', 'Lee, Ann MD', 'N');
INSERT INTO provider_mstr (provider_id, first_name, last_name, middle_name, degree, description, delete_ind) VALUES ('22222222-0000-0000-0000-000000000002', 'Bob', 'Ames', 'K', 'DO', 'Ames, Bob DO', 'N');
INSERT INTO provider_practice_mstr (provider_id, enterprise_id, practice_id, attending_ind, delete_ind) VALUES ('22222222-0000-0000-0000-000000000001', '00001', '0001', 'Y', 'N');
INSERT INTO provider_practice_mstr (provider_id, enterprise_id, practice_id, attending_ind, delete_ind) VALUES ('22222222-0000-0000-0000-000000000002', '00001', '0001', 'Y', 'N');
INSERT INTO provider_location_xref VALUES ('22222222-0000-0000-0000-000000000002', '11111111-0000-0000-0000-000000000001');
INSERT INTO user_pref VALUES ('00001', '0001', 7, 'Use Provider Location XRef', 'N');
INSERT INTO provider_location_xref VALUES ('22222222-0000-0000-0000-000000000001', '11111111-0000-0000-0000-000000000002');
INSERT INTO user_pref VALUES ('00001', '0001', 10, 'Use Provider Location XRef', 'Y');
INSERT INTO timezone_xref VALUES ('America/New_York', 'Eastern Standard Time');
INSERT INTO timezone_xref VALUES ('America/Chicago', 'Central Standard Time');
INSERT INTO timezone_xref VALUES ('Europe/Oslo', 'W. Europe Standard Time');
INSERT INTO timezone_locations VALUES ('America/New_York', 'US');
INSERT INTO timezone_locations VALUES ('America/Chicago', 'US');
INSERT INTO timezone_locations VALUES ('Europe/Oslo', 'NO');
INSERT INTO country_codes VALUES ('US', 'United States');
INSERT INTO country_codes VALUES ('NO', 'Norway');
INSERT INTO version VALUES ('PKG', '5.8.1.0', 'N', '2020-01-01 00:00:00');
INSERT INTO version VALUES ('PKG', '5.9.0.0', 'N', '2021-01-01 00:00:00');
INSERT INTO version VALUES ('PKG', '6.0.0.0', 'Y', '2022-01-01 00:00:00');
INSERT INTO configuration_options (app_name, key_name, option_value) VALUES ('Mobile', 'SiteID', '33333333-0000-0000-0000-000000000001');
INSERT INTO license_mstr VALUES ('MOBILE', 'MOBILE-KEY-1');
INSERT INTO practice_preferences VALUES ('0001', 'DefaultCodeSet', '44444444-0000-0000-0000-000000000001');
INSERT INTO icd9cm_code_mstr (icd9cm_code_id, risk_adjust_code_ind, delete_ind) VALUES ('401.9', 'N', 'N');
INSERT INTO icd9cm_code_mstr (icd9cm_code_id, risk_adjust_code_ind, delete_ind) VALUES ('250.00', 'Y', 'N');
INSERT INTO icd9cm_code_mstr (icd9cm_code_id, risk_adjust_code_ind, delete_ind) VALUES ('999.9', 'N', 'Y');
INSERT INTO diagnosis_code_mstr VALUES ('44444444-0000-0000-0000-000000000001', 'I10', '401.9', 'Essential hypertension', 'High blood pressure', 'N');
INSERT INTO diagnosis_code_mstr VALUES ('44444444-0000-0000-0000-000000000001', 'E11.9', '250.00', 'Type 2 diabetes mellitus', NULL, 'N');
INSERT INTO diagnosis_code_mstr VALUES ('44444444-0000-0000-0000-000000000001', 'T88.9', '999.9', 'Complication of care', NULL, 'N');
INSERT INTO diagnosis_code_mstr VALUES ('44444444-0000-0000-0000-000000000002', 'I10', '401.9', 'Hypertension (other library)', NULL, 'N');
INSERT INTO practice_preferences VALUES ('0001', 'PatientShare', 'N');
INSERT INTO practice_preferences VALUES ('0001', 'CanSelectUserSpecificScheduleView', 'Y');
INSERT INTO practice_defaults VALUES ('0001', 'SchedulerTimeRangeStart', '0730');
INSERT INTO practice_defaults VALUES ('0001', 'SchedulerTimeRangeEnd', '1800');
INSERT INTO user_pref VALUES ('00001', '0001', 7, 'View Appts By Resource', 'Y');
INSERT INTO user_pref VALUES ('00001', '0001', 7, 'Show Cancelled Appts', 'N');
INSERT INTO user_pref VALUES ('00001', '0001', 7, 'ApptResources', '55555555-0000-0000-0000-000000000001');
INSERT INTO user_pref VALUES ('00001', '0001', 7, 'ApptProviders', '22222222-0000-0000-0000-000000000001 22222222-0000-0000-0000-000000000002');
INSERT INTO user_pref VALUES ('00001', '0001', -1, 'ApptColorMap', 'Arrived | Green');
INSERT INTO user_pref VALUES ('00001', '0001', -1, 'ApptColorMap', 'Broken');
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000001', 'Smith', 'John', 'A', '1970-01-02 00:00:00', '555-0101', '123-45-6789');
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000002', 'Brown', 'Amy', NULL, '1980-05-06 00:00:00', '555-0202', NULL);
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000003', 'Smithers', 'Wayland', NULL, '1950-07-08 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000001', 0);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000002', 2);
INSERT INTO resources VALUES ('55555555-0000-0000-0000-000000000001', '0001', 'Room 1', 'Place', 'Front', '22222222-0000-0000-0000-000000000001', 0, 'Y', 'N', 15, 'N');
INSERT INTO resources VALUES ('55555555-0000-0000-0000-000000000002', '0001', 'Old room', 'Thing', NULL, NULL, 0, 'N', 'N', 30, 'Y');
INSERT INTO events VALUES ('77777777-0000-0000-0000-000000000001', '0001', 'Checkup', 'CHK', 15, 'Yearly', NULL, 'N', NULL, 'N', 'Y', 'N', 'N', 'N', 0, 0);
INSERT INTO events VALUES ('77777777-0000-0000-0000-000000000002', '0001', 'Retired', 'RET', 30, NULL, NULL, 'N', NULL, 'N', 'N', 'Y', 'N', 'N', 0, 0);
INSERT INTO appointments VALUES ('88888888-0000-0000-0000-000000000001', '0001', '77777777-0000-0000-0000-000000000001', '66666666-0000-0000-0000-000000000001', '20260305', '0930', '0945', 15, 'N', 'Cough', 'Sick visit', 'A1', 'ARRIVED', '22222222-0000-0000-0000-000000000001', '11111111-0000-0000-0000-000000000001', NULL, 'N');
INSERT INTO appointments VALUES ('88888888-0000-0000-0000-000000000002', '0001', '77777777-0000-0000-0000-000000000001', '66666666-0000-0000-0000-000000000002', '20260305', '0900', '0915', 15, 'Y', NULL, 'Cancelled', NULL, NULL, '22222222-0000-0000-0000-000000000001', NULL, NULL, 'N');
INSERT INTO appointment_members VALUES ('88888888-0000-0000-0000-000000000001', '20260305', '0001', '55555555-0000-0000-0000-000000000001');
INSERT INTO appointment_members VALUES ('88888888-0000-0000-0000-000000000002', '20260305', '0001', '55555555-0000-0000-0000-000000000001');
INSERT INTO pat_apt_hist VALUES ('99999999-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000002', '22222222-0000-0000-0000-000000000002', '2026-03-05 10:00:00', NULL, 'Follow-up', 'Review', 'B2', 'Arrived', 'N');
INSERT INTO pat_apt_hist VALUES ('99999999-0000-0000-0000-000000000002', '00001', '0001', '66666666-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', '2026-03-06 10:00:00', NULL, 'Next day', 'Review', 'B2', NULL, 'N');
INSERT INTO doc_type_mstr (doc_type_id, description) VALUES ('aaaaaaaa-0000-0000-0000-000000000001', 'Referral');
INSERT INTO doc_type_mstr (doc_type_id, description) VALUES ('aaaaaaaa-0000-0000-0000-000000000002', 'Lab report');
INSERT INTO doc_type_mstr (doc_type_id, description) VALUES ('aaaaaaaa-0000-0000-0000-000000000003', 'Insurance card');
INSERT INTO security_dynamic VALUES (1, 'aaaaaaaa-0000-0000-0000-000000000001', 6);
INSERT INTO security_dynamic VALUES (2, 'aaaaaaaa-0000-0000-0000-000000000001', 1);
INSERT INTO security_dynamic VALUES (2, 'aaaaaaaa-0000-0000-0000-000000000002', 5);
INSERT INTO security_dynamic VALUES (3, 'aaaaaaaa-0000-0000-0000-000000000003', 2);
INSERT INTO user_pref VALUES ('00001', '0001', 10, 'PatientShareType', 'Usual');
INSERT INTO user_person_filter VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000001', 10, 'Y', 'N');
-- Clinical tasks: group 4's Section token grants jdoe the dashboard's appointments item, position 68.
INSERT INTO security_groups VALUES (4, '00001', '0001', 'Dashboard');
INSERT INTO user_group_xref VALUES (7, 4);
INSERT INTO security_group_perms VALUES (4, 1, ''), (4, 2, ''), (4, 3, ''), (4, 4, ''), (4, 5, ''), (4, 6, ''), (4, 7, ''), (4, 8, ''), (4, 9, '');
INSERT INTO security_group_perms VALUES (4, 10, hex(zeroblob(34)) || '1');
INSERT INTO user_mstr VALUES (11, 'mlab', 'ENC-lab', 'Max', 'Lab', NULL, 'N', 0);
INSERT INTO user_group_xref VALUES (11, 2);
INSERT INTO task_workgroup_mstr VALUES (1, '00001', '0001', 'Nursing', 'Nurse team', NULL, 'N');
INSERT INTO task_workgroup_mstr VALUES (2, '00001', '0001', 'Closed', 'Old team', 1, 'Y');
INSERT INTO task_workgroup_user_xref VALUES (1, 10), (1, 8), (2, 7);
INSERT INTO todo_categ_list VALUES ('cccccccc-0000-0000-0000-000000000001', 'Labs', 'N');
INSERT INTO todo_categ_list VALUES ('cccccccc-0000-0000-0000-000000000002', 'Forms', 'N');
INSERT INTO todo_categ_list VALUES ('cccccccc-0000-0000-0000-000000000003', 'Retired', 'Y');
INSERT INTO todo_tabs VALUES ('dddddddd-0000-0000-0000-000000000001', 7, 'Lab work', 1);
INSERT INTO todo_tabs VALUES ('dddddddd-0000-0000-0000-000000000002', 7, 'Paperwork', 2);
INSERT INTO todo_tab_xref VALUES ('dddddddd-0000-0000-0000-000000000001', 'cccccccc-0000-0000-0000-000000000001');
INSERT INTO todo_tab_xref VALUES ('dddddddd-0000-0000-0000-000000000002', 'cccccccc-0000-0000-0000-000000000002');
INSERT INTO user_pref VALUES ('00001', '0001', 7, 'TaskRecipFavorites', 'G1 U10');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000001', '00001', '0001', 7, 1, '2026-04-10 00:00:00', 'Call lab', '', ' ', NULL, '0', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000002', '00001', '0001', 7, 2, '2026-04-12 00:00:00', 'Review CBC', '', ' ', NULL, '0', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000003', '00001', '0001', 7, 2, '2026-04-14 00:00:00', 'Recheck A1C', '', ' ', NULL, '0', NULL, 'N', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000004', '00001', '0001', 7, 2, '2026-04-16 00:00:00', 'Old lab', '', ' ', NULL, '1', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000005', '00001', '0001', 7, 3, '2026-04-08 00:00:00', 'Fax results', '', ' ', NULL, '0', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000006', '00001', '0001', 7, 2, '2026-04-11 00:00:00', 'Sign forms', '', ' ', NULL, '0', NULL, 'Y', NULL, '66666666-0000-0000-0000-000000000002', NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000007', '00001', '0001', 7, 2, '2026-04-09 00:00:00', 'Triage call', '', 'Y', NULL, '0', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00');
INSERT INTO todo_assign VALUES ('eeeeeeee-0000-0000-0000-000000000007', 10, NULL, NULL);
INSERT INTO todo_categ_xref VALUES ('cccccccc-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000001'), ('cccccccc-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000002'), ('cccccccc-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000003'), ('cccccccc-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000004'), ('cccccccc-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000005'), ('cccccccc-0000-0000-0000-000000000002', 'eeeeeeee-0000-0000-0000-000000000006');
-- Medication master: two generic amoxicillin rows and a brand one, a controlled combination.
INSERT INTO fdb_medication VALUES ('00001000001', 1001, 'Amoxicillin 500 mg capsule', 201, 'Amoxicillin', 301, 'amoxicillin', 'Y', 5001, 601, '500', 'mg', 11, 'capsule', 1, 'oral', '0', NULL);
INSERT INTO fdb_medication VALUES ('00001000002', 1002, 'Amoxicillin 250 mg/5 mL suspension', 201, 'Amoxicillin', 301, 'amoxicillin', 'Y', 5002, 601, '250', 'mg/5 mL', 12, 'suspension', 1, 'oral', '0', NULL);
INSERT INTO fdb_medication VALUES ('00001000003', 1003, 'Amoxbrand 500 mg tablet', 202, 'Amoxbrand', 301, 'amoxicillin', 'N', 5001, 601, '500', 'mg', 13, 'tablet', 1, 'oral', '0', NULL);
INSERT INTO fdb_medication VALUES ('00001000004', 1004, 'Oxycodone-acetaminophen 10-325 mg tablet', 203, 'Oxycodone-acetaminophen', 302, 'oxycodone-acetaminophen', 'Y', 5003, 602, '10-325', 'mg', 13, 'tablet', 1, 'oral', '2', NULL);
INSERT INTO medication_class_type VALUES (1, 'Antibiotics'), (2, 'Analgesics');
-- GCN 5001: 500 mg three times a day (default), 250 mg every 6 hours; Lee's custom 1000 mg twice a day.
INSERT INTO dosage_order VALUES (9001, 5001, 'Y', 'standard', '', 2, 'Take', '', 'oral', '1', '', 'capsule', '', 500, 0, 'mg', '', 3, 0, 1, 0, 'day', '', 10, 0, 'day', '', '');
INSERT INTO dosage_order VALUES (9002, 5001, 'N', 'standard', '', 2, 'Take', '', 'oral', '1', '', 'capsule', '', 250, 0, 'mg', '', 1, 0, 6, 0, 'hour', '', 7, 0, 'day', '', '');
INSERT INTO custom_dosage_order VALUES ('aaaaaaaa-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', 5001, 0, 'custom', '', 2, 'Take', '', 'oral', '2', '', 'capsule', '', 1000, 0, 'mg', '', 2, 0, 1, 0, 'day', '', 5, 0, 'day', '', '', '');
INSERT INTO dosing_adult VALUES (5001, 250, 1000, 'mg/day');
INSERT INTO dosing_geriatric VALUES (5001, 250, 500, 'mg/day');
INSERT INTO dosing_pediatric VALUES (5001, 0, 365, 20, 100, 'mg/day', NULL, NULL, 'capsule', NULL, NULL, NULL, NULL), (5001, 365, 6570, 250, 2000, 'mg/day', NULL, NULL, 'capsule', NULL, NULL, NULL, NULL);
-- Favourites: Lee's private group, Ames's shared group and Ames's private group.
INSERT INTO favorite_order_group VALUES ('bbbbbbbb-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', 'Y', 'My antibiotics', 1, 'Y');
INSERT INTO favorite_order_group VALUES ('bbbbbbbb-0000-0000-0000-000000000002', '22222222-0000-0000-0000-000000000002', 'N', 'Clinic favourites', 2, 'N');
INSERT INTO favorite_order_group VALUES ('bbbbbbbb-0000-0000-0000-000000000003', '22222222-0000-0000-0000-000000000002', 'Y', 'Ames private', 3, 'N');
INSERT INTO provider_order (provider_order_id, order_group_id, ndc_id, sig_desc) VALUES ('cccccccc-0000-0000-0000-000000000001', 'bbbbbbbb-0000-0000-0000-000000000001', '00001000001', 'Take 1 capsule three times a day');
INSERT INTO provider_order (provider_order_id, order_group_id, ndc_id, sig_desc) VALUES ('cccccccc-0000-0000-0000-000000000002', 'bbbbbbbb-0000-0000-0000-000000000002', '00001000003', 'Take 1 tablet daily');
INSERT INTO provider_order (provider_order_id, order_group_id, ndc_id, sig_desc) VALUES ('cccccccc-0000-0000-0000-000000000003', 'bbbbbbbb-0000-0000-0000-000000000003', '00001000002', 'Take 5 mL twice a day');
-- GCN 5001: 7000 mg every 2 weeks, 500 mg a day.
INSERT INTO dosage_order VALUES (9003, 5001, 'N', 'standard', '', 2, 'Take', '', 'oral', '1', '', 'capsule', '', 7000, 0, 'mg', '', 1, 0, 2, 0, 'week', '', 4, 0, 'week', '', '');
-- Chart sections of John Smith: an encounter in each practice of enterprise 00001
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_timestamp_tz, case_id, casemgt_case_id) VALUES ('eeeeeeee-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000001', '2026-03-01 09:00:00', 1, 'C1', NULL);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_timestamp_tz, case_id, casemgt_case_id) VALUES ('eeeeeeee-0000-0000-0000-000000000002', '00001', '0002', '66666666-0000-0000-0000-000000000001', '2026-02-01 14:00:00', 1, NULL, NULL);
INSERT INTO patient_email (email_id, enterprise_id, practice_id, person_id, enc_id, email_desc, email_file, location, sub_location) VALUES ('e1e1e1e1-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000001', 'Lab letter', 'letter.msg', 'vault', 'mail');
INSERT INTO patient_email (email_id, enterprise_id, practice_id, person_id, enc_id, email_desc, email_file, location, sub_location) VALUES ('e1e1e1e1-0000-0000-0000-000000000002', '00001', '0002', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000002', 'Reminder', 'reminder.msg', 'vault', 'mail');
INSERT INTO patient_reports VALUES ('e2e2e2e2-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000001', 'Discharge summary');
INSERT INTO Equip_Report_Types VALUES (1, 'ECG');
INSERT INTO Patient_Equip_Rpt VALUES ('e3e3e3e3-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000001', 1, '2026-03-01 09:30:00', 'Done', 'N');
INSERT INTO Patient_Equip_Rpt VALUES ('e3e3e3e3-0000-0000-0000-000000000002', '00001', '0001', '66666666-0000-0000-0000-000000000001', 1, '2026-03-01 09:40:00', 'Done', 'y');
INSERT INTO Patient_Equip_Rpt VALUES ('e3e3e3e3-0000-0000-0000-000000000003', '00001', '0002', '66666666-0000-0000-0000-000000000001', 1, '2026-02-01 14:30:00', 'Done', 'N');
INSERT INTO patient_ VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000001', 7, '2026-01-01 00:00:00', 7, '2026-01-01 00:00:00', 'Wife', 'Smith', 'Mary', NULL, '1 Main St', NULL, 'Springfield', 'IL', '62701', '555-0100', NULL, NULL, 'A+', 'N', NULL);
INSERT INTO Histories_ VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000001', 7, '2026-03-01 09:10:00', 7, '2026-03-01 09:10:00', 1, 1, NULL, 2, 1, 1, 1, 0, 1, 1);
INSERT INTO lab_nor (order_num, enterprise_id, practice_id, person_id, enc_id, ufo_num, delete_ind, generated_by, order_type, test_location, ordering_provider, sign_off_person, test_status, test_desc, create_timestamp, created_by, modified_by, signoff_comments_ind, documents_ind) VALUES ('e4e4e4e4-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000001', 'U1', 'N', NULL, 'D', '11111111-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', 7, 'Signed', 'Lipid panel', '2026-03-01 09:20:00', 7, 7, 'Y', 'N');
INSERT INTO lab_nor (order_num, enterprise_id, practice_id, person_id, enc_id, ufo_num, delete_ind, order_type, create_timestamp, created_by, modified_by, signoff_comments_ind, documents_ind) VALUES ('e4e4e4e4-0000-0000-0000-000000000002', '00001', '0002', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000002', 'U2', 'N', '', '2026-02-01 14:20:00', 7, 7, 'N', 'N');
INSERT INTO lab_nor (order_num, enterprise_id, practice_id, person_id, enc_id, ufo_num, delete_ind, order_type, create_timestamp, created_by, modified_by, signoff_comments_ind, documents_ind) VALUES ('a7000000-0000-0000-0000-000000000001', '00002', '0001', '66666666-0000-0000-0000-000000000001', 'a7000000-eeee-0000-0000-000000000001', 'U3', 'N', '', '2026-01-01 10:00:00', 7, 7, 'N', 'N');
INSERT INTO universal_preferences VALUES ('VitalsTableName', 'vital_signs_');
INSERT INTO vital_signs_ VALUES ('e5e5e5e5-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000002', '66666666-0000-0000-0000-000000000001', '2026-02-01 14:05:00', 70, 180, 25.8, NULL, NULL, 120, 80, 70, NULL, 98.2);
INSERT INTO vital_signs_ VALUES ('e5e5e5e5-0000-0000-0000-000000000002', 'eeeeeeee-0000-0000-0000-000000000001', '66666666-0000-0000-0000-000000000001', '2026-03-01 09:05:00', 70, 175, 25.1, NULL, NULL, 118, 76, 64, 37.0, 98.6);
INSERT INTO templates VALUES ('e6e6e6e6-0000-0000-0000-000000000001', 'vital_signs', '', 'medical_records', 1, NULL);
INSERT INTO templates VALUES ('e6e6e6e6-0000-0000-0000-000000000002', 'progress_note', 'Progress Note', 'medical_records', 2, NULL);
INSERT INTO template_audit VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000001', NULL, 'e6e6e6e6-0000-0000-0000-000000000001', 'medical_records');
INSERT INTO template_audit VALUES ('00001', '0002', '66666666-0000-0000-0000-000000000001', 'eeeeeeee-0000-0000-0000-000000000002', NULL, 'e6e6e6e6-0000-0000-0000-000000000002', 'medical_records');
-- Drug-utilisation review. Ingredients: amoxicillin (7001) under penicillins (7000), warfarin, pseudoephedrine;
-- penicillins are in allergy group 81, cross-sensitivity 91. Amoxicillin (GCN 5001) raises warfarin's effect (severity 2,
-- monograph 501) and has a geriatric precaution; pseudoephedrine is contraindicated with hypertension (401.9).
INSERT INTO fdb_medication VALUES ('00001000011', 1011, 'Warfarin 5 mg tablet', 211, 'Warfarin', 311, 'warfarin', 'Y', 5011, 611, '5', 'mg', 13, 'tablet', 1, 'oral', '0', 'Coumabrand');
INSERT INTO fdb_medication VALUES ('00001000013', 1013, 'Pseudoephedrine 60 mg tablet', 213, 'Pseudoephedrine', 313, 'pseudoephedrine', 'N', 5013, 613, '60', 'mg', 13, 'tablet', 1, 'oral', '0', 'Sudabrand');
INSERT INTO hictbl VALUES (7000, 7000, 'penicillins'), (7001, 7000, 'amoxicillin'), (7101, 7101, 'warfarin'), (7301, 7301, 'pseudoephedrine');
INSERT INTO hiclseqnohic VALUES (601, 7001), (611, 7101), (613, 7301);
INSERT INTO dammstr VALUES (7000, 81, 91);
INSERT INTO damagcdesc VALUES (81, 'Penicillins');
INSERT INTO damacsdesc VALUES (91, 'Beta-lactams');
INSERT INTO drug_inter_master VALUES (100, 'WARFARIN/AMOXICILLIN', 2, 501, 'INL'), (31900, 'AMOXICILLIN/WARFARIN', 2, 501, 'INF');
INSERT INTO drug_inter_codes VALUES (100, 5011), (31900, 5001);
INSERT INTO drug_inter_mono VALUES (501, 'T', 1, 'Warfarin and penicillins'), (501, 'A', 2, 'Penicillins may'), (501, 'A', 3, 'raise the INR.'), (501, 'B', 4, ''), (501, 'B', 5, 'Monitor the INR.');
INSERT INTO rfmldx0 VALUES (9001, 'Hypertension');
INSERT INTO rfmlisr0 VALUES ('401.9', 9001, '03', 1);
INSERT INTO rddcmma1 VALUES (301, 9001, 2);
INSERT INTO rddcmg0 VALUES (301, 5013);
INSERT INTO rgerima0 VALUES (801, 'Antibiotic in the elderly', 2, 'Y', 'N', 'N', 'N', 'Y', 'N', 'Adjust the dose to renal function.');
INSERT INTO rgerigc0 VALUES (5001, 801);
-- The patient takes warfarin and pseudoephedrine, and amoxicillin was recorded as ineffective for him.
INSERT INTO patient_medication (uniq_id, person_id, ndc_id, gcn_seqno, date_stopped, selected_generic_ind) VALUES ('d2d2d2d2-0000-0000-0000-000000000001', 'd1d1d1d1-0000-0000-0000-000000000001', '00001000011', 5011, NULL, 'N'), ('d2d2d2d2-0000-0000-0000-000000000002', 'd1d1d1d1-0000-0000-0000-000000000001', '00001000013', 5013, NULL, 'N');
INSERT INTO patient_allergy (uniq_id, enterprise_id, practice_id, person_id, allergy_id, allergy_type, allergy_type_id, date_onset, allergy_comment) VALUES ('d1d1d1d1-0000-0000-0000-000000000011', '00001', '0001', 'd1d1d1d1-0000-0000-0000-000000000001', '601', 'I', 6, '20240102', 'No response');
INSERT INTO universal_preferences VALUES ('DURDuplMedReasonRequired', 'Y');
INSERT INTO dur_audit_override_xref VALUES ('22222222-0000-0000-0000-000000000001', 2, 'Patient tolerated it before', 'Y'), ('22222222-0000-0000-0000-000000000001', 1, 'Benefit outweighs the risk', 'Y'), ('22222222-0000-0000-0000-000000000001', 3, 'Old reason', 'N');
-- Patient documents and images: Dora is a patient of both practices (an enterprise chart),
-- Ed of the first only.
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('dddddddd-0000-0000-0000-000000000001', 'Dale', 'Dora', NULL, '1960-01-01 00:00:00', NULL, NULL);
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('dddddddd-0000-0000-0000-000000000002', 'Eddy', 'Ed', NULL, '1965-01-01 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'dddddddd-0000-0000-0000-000000000001', 0), ('00001', '0002', 'dddddddd-0000-0000-0000-000000000001', 0), ('00001', '0001', 'dddddddd-0000-0000-0000-000000000002', 0);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_timestamp_tz, case_id, casemgt_case_id, parent_enc_id) VALUES ('dddddddd-eeee-0000-0000-000000000001', '00001', '0001', 'dddddddd-0000-0000-0000-000000000001', '2026-04-01 10:00:00', 1, NULL, NULL, NULL);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_timestamp_tz, case_id, casemgt_case_id, parent_enc_id) VALUES ('dddddddd-eeee-0000-0000-000000000002', '00001', '0002', 'dddddddd-0000-0000-0000-000000000001', '2026-04-02 10:00:00', 1, NULL, NULL, NULL);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_timestamp_tz, case_id, casemgt_case_id, parent_enc_id) VALUES ('dddddddd-eeee-0000-0000-000000000003', '00001', '0002', 'dddddddd-0000-0000-0000-000000000002', '2026-04-03 10:00:00', 1, NULL, NULL, NULL);
INSERT INTO patient_documents (document_id, enterprise_id, practice_id, person_id, enc_id, document_file, document_desc, file_format, signoff_status, app_created_by) VALUES ('dddddddd-d0c0-0000-0000-000000000001', '00001', '0001', 'dddddddd-0000-0000-0000-000000000001', 'dddddddd-eeee-0000-0000-000000000001', 'visit.doc', 'Visit note', 'WRD', 'A', 'Mobile');
INSERT INTO patient_documents (document_id, enterprise_id, practice_id, person_id, enc_id, document_file, document_desc, file_format, signoff_status) VALUES ('dddddddd-d0c0-0000-0000-000000000002', '00001', '0002', 'dddddddd-0000-0000-0000-000000000001', 'dddddddd-eeee-0000-0000-000000000002', 'letter.doc', 'Referral letter', 'WRD', NULL);
INSERT INTO patient_documents (document_id, enterprise_id, practice_id, person_id, enc_id, document_file, document_desc, file_format, signoff_status) VALUES ('dddddddd-d0c0-0000-0000-000000000003', '00001', '0002', 'dddddddd-0000-0000-0000-000000000002', 'dddddddd-eeee-0000-0000-000000000003', 'ed.doc', 'Consult', 'WRD', 'P');
INSERT INTO security_items VALUES ('Visit note', 'D', 12, 'N');
INSERT INTO view_categories_mstr VALUES ('dddddddd-ca70-0000-0000-000000000001', 'Notes'), ('dddddddd-ca70-0000-0000-000000000002', 'Photos'), ('dddddddd-ca70-0000-0000-000000000003', 'Insurance');
INSERT INTO view_history (view_history_id, person_id, enc_id, cat_id, object_type, object_id) VALUES ('dddddddd-0000-0000-0000-0000000000a1', 'dddddddd-0000-0000-0000-000000000001', 'dddddddd-eeee-0000-0000-000000000001', 'dddddddd-ca70-0000-0000-000000000001', 'D', 'Visit note');
INSERT INTO view_history (view_history_id, person_id, enc_id, cat_id, object_type, object_id) VALUES ('dddddddd-0000-0000-0000-0000000000a2', 'dddddddd-0000-0000-0000-000000000001', 'dddddddd-eeee-0000-0000-000000000001', 'dddddddd-ca70-0000-0000-000000000002', 'I', 'wound.jpg');
INSERT INTO view_history (view_history_id, person_id, enc_id, cat_id, object_type, object_id) VALUES ('dddddddd-0000-0000-0000-0000000000a3', 'dddddddd-0000-0000-0000-000000000001', NULL, 'dddddddd-ca70-0000-0000-000000000003', 'I', 'dddddddd-1c50-0000-0000-000000000001');
INSERT INTO patient_images (image_id, enterprise_id, practice_id, person_id, enc_id, image_desc, image_file, orig_image_file, signoff_status) VALUES ('dddddddd-1a60-0000-0000-000000000001', '00001', '0001', 'dddddddd-0000-0000-0000-000000000001', 'dddddddd-eeee-0000-0000-000000000001', 'Wound photo', 'wound1.jpg', 'wound.jpg', NULL);
INSERT INTO document (document_id, enterprise_id, practice_id, doc_type_id, doc_number, description, delete_ind) VALUES ('dddddddd-1c50-0000-0000-000000000001', '00001', '0001', 'aaaaaaaa-0000-0000-0000-000000000003', 2, 'Card front', 'N');
INSERT INTO document (document_id, enterprise_id, practice_id, doc_type_id, doc_number, description, delete_ind) VALUES ('dddddddd-1c50-0000-0000-000000000002', '00001', '0001', 'aaaaaaaa-0000-0000-0000-000000000003', 3, 'Old card', 'Y');
INSERT INTO index_value (document_id, person_id, enc_id) VALUES ('dddddddd-1c50-0000-0000-000000000001', 'dddddddd-0000-0000-0000-000000000001', 'dddddddd-eeee-0000-0000-000000000001'), ('dddddddd-1c50-0000-0000-000000000002', 'dddddddd-0000-0000-0000-000000000001', NULL);
INSERT INTO page (page_id, document_id, sequence_nbr, file_name, delete_ind, create_timestamp) VALUES ('dddddddd-9a6e-0000-0000-000000000001', 'dddddddd-1c50-0000-0000-000000000001', 1, 'p1.png', 'N', '2026-04-01 10:05:00'), ('dddddddd-9a6e-0000-0000-000000000002', 'dddddddd-1c50-0000-0000-000000000001', 2, 'p2.png', 'N', '2026-04-01 10:05:00'), ('dddddddd-9a6e-0000-0000-000000000003', 'dddddddd-1c50-0000-0000-000000000001', 3, 'p3.png', 'Y', '2026-04-01 10:05:00'), ('dddddddd-9a6e-0000-0000-000000000004', 'dddddddd-1c50-0000-0000-000000000002', 1, 'old.png', 'N', '2026-01-01 10:05:00');
INSERT INTO patient_ics_images VALUES ('dddddddd-1c50-0000-0000-000000000001', 'P');
-- Procedures and charges: practice 0001's service item library 7a..01 (also its category search
-- library and its linked procedure library), places of service, service items, a group, categories
-- and a fee exception for payer 7c..01 at the Annex
INSERT INTO practice_preferences VALUES ('0001', 'SimLibId', '7a000000-0000-0000-0000-000000000001');
INSERT INTO practice_preferences VALUES ('0001', 'service_item_category_ind', '7a000000-0000-0000-0000-000000000001');
INSERT INTO practice_preferences VALUES ('0001', 'LinkedProcedureServiceItemLibId', '7a000000-0000-0000-0000-000000000001');
INSERT INTO practice_preferences VALUES ('0001', 'LinkedProblemServiceItemLibId', '44444444-0000-0000-0000-000000000001');
INSERT INTO practice_preferences VALUES ('0001', 'EncounterDerivesPos', 'Y');
UPDATE location_mstr SET place_of_service = '11' WHERE location_id = '11111111-0000-0000-0000-000000000001';
UPDATE location_mstr SET place_of_service = '22' WHERE location_id = '11111111-0000-0000-0000-000000000002';
INSERT INTO code_tables VALUES ('place_serv', '11', 'Office', 'N', 'N');
INSERT INTO code_tables VALUES ('place_serv', '22', 'Outpatient hospital', 'N', 'Y');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000001', '99213', 'Office visit est. moderate', '99213', '11', 120, 80, 1, NULL, NULL, NULL, '20000101', '20991231', 'N');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000001', '99214', 'Office visit est. high', '99214', NULL, 150, 100, 1, NULL, NULL, '7e000000-0000-0000-0000-000000000001', '20000101', '20991231', 'N');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000001', '90471', 'Immunization admin', '90471', '11', 25, 20, 1, NULL, NULL, NULL, '20000101', '20991231', 'N');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000001', '90658', 'Flu vaccine', '90658', '11', 30, 30, 1, NULL, NULL, NULL, '20000101', '20991231', 'N');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000001', '99203', 'Office visit new (retired)', '99203', '11', 90, 60, 1, NULL, NULL, NULL, '20000101', '20191231', 'N');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000001', '99205', 'Office visit new (deleted)', '99205', '11', 90, 60, 1, NULL, NULL, NULL, '20000101', '20991231', 'Y');
INSERT INTO service_item_mstr VALUES ('7a000000-0000-0000-0000-000000000002', '99215', 'Office visit (other library)', '99215', '11', 200, 150, 1, NULL, NULL, NULL, '20000101', '20991231', 'N');
INSERT INTO sim_groups VALUES ('7a000000-0000-0000-0000-000000000001', 'FLUSHOT', 'Flu shot with administration', 'N');
INSERT INTO sim_group_members VALUES ('7a000000-0000-0000-0000-000000000001', 'FLUSHOT', '90658', 1, 1);
INSERT INTO sim_group_members VALUES ('7a000000-0000-0000-0000-000000000001', 'FLUSHOT', '90471', 2, 2);
INSERT INTO svc_category_mstr VALUES ('7b000000-0000-0000-0000-000000000001', 'Visits', 'N');
INSERT INTO svc_category_mstr VALUES ('7b000000-0000-0000-0000-000000000002', 'Vaccines', 'N');
INSERT INTO svc_category_mstr VALUES ('7b000000-0000-0000-0000-000000000003', 'Retired', 'Y');
INSERT INTO provider_svc_category_mstr VALUES ('22222222-0000-0000-0000-000000000001', '7b000000-0000-0000-0000-000000000001');
INSERT INTO provider_svc_category_mstr VALUES ('22222222-0000-0000-0000-000000000001', '7b000000-0000-0000-0000-000000000002');
INSERT INTO provider_svc_category_mstr VALUES ('22222222-0000-0000-0000-000000000001', '7b000000-0000-0000-0000-000000000003');
INSERT INTO svc_xref_mstr VALUES ('7b000000-0000-0000-0000-000000000001', '99213');
INSERT INTO svc_xref_mstr VALUES ('7b000000-0000-0000-0000-000000000001', '99214');
INSERT INTO svc_xref_mstr VALUES ('7b000000-0000-0000-0000-000000000002', '90658');
INSERT INTO svc_xref_mstr VALUES ('7b000000-0000-0000-0000-000000000002', '90471');
INSERT INTO sim_exception VALUES ('7a000000-0000-0000-0000-000000000001', '7d000000-0000-0000-0000-000000000001', 'N');
INSERT INTO sim_exception_detail VALUES ('7e000000-0000-0000-0000-000000000001', '7d000000-0000-0000-0000-000000000001', '7a000000-0000-0000-0000-000000000001', 140, NULL, '22', '25', NULL);
INSERT INTO provider_practice_payers VALUES ('0001', '22222222-0000-0000-0000-000000000001', '7c000000-0000-0000-0000-000000000001', '11111111-0000-0000-0000-000000000002', '7d000000-0000-0000-0000-000000000001', NULL, 'N', 'N', '2000-01-01', '2099-12-31');
-- A group whose members apply to payer 7c..01 at any location
INSERT INTO sim_groups VALUES ('7a000000-0000-0000-0000-000000000001', 'VISITPAY', 'Visit for the payer', 'N');
INSERT INTO sim_group_members VALUES ('7a000000-0000-0000-0000-000000000001', 'VISITPAY', '99213', 1, 1);
INSERT INTO sim_group_location_payer VALUES ('7a000000-0000-0000-0000-000000000001', 'VISITPAY', '7c000000-0000-0000-0000-000000000001', NULL, 'N', 'Y');
-- A pending charge whose id a test's procedure takes, so that adding its charge fails
INSERT INTO pending_charges VALUES ('7f000000-0000-0000-0000-000000000001', '0001', 'eeeeeeee-0000-0000-0000-000000000001', 7, '2026-01-01 00:00:00', 7, '2026-01-01 00:00:00');
-- Charts and encounters: cdoc's group 5 grants every item of the All token (seq_no 14);
-- Rita Quill's medications: one current, one stopped, one of the other practice.
INSERT INTO user_mstr VALUES (12, 'cdoc', 'ENC-cdoc', 'Eve', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups VALUES (5, '00001', '0001', 'Charts');
INSERT INTO user_group_xref VALUES (12, 5);
INSERT INTO security_group_perms VALUES (5, 1, ''), (5, 2, ''), (5, 3, ''), (5, 4, ''), (5, 5, ''), (5, 6, ''), (5, 7, ''), (5, 8, ''), (5, 9, ''), (5, 10, ''), (5, 11, ''), (5, 12, ''), (5, 13, '');
INSERT INTO security_group_perms VALUES (5, 14, '1111111111111111111111111111111111111111111111111111111111111111111111');
INSERT INTO local_site_info VALUES ('001');
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000004', 'Quill', 'Rita', NULL, '1960-04-05 00:00:00', NULL, NULL);
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000005', 'Yates', 'Otto', NULL, '1955-09-10 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000004', 0);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000005', 0);
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, medication_name, ndc_id, gcn_seqno, medid, start_date, date_stopped, renew_parent_id) VALUES ('f1f1f1f1-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000004', 'Amoxicillin 500 mg capsule', '00001000001', 5001, 1001, '2026-01-01 00:00:00', NULL, 'f1f1f1f1-0000-0000-0000-000000000001');
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, medication_name, ndc_id, gcn_seqno, medid, start_date, date_stopped, renew_parent_id) VALUES ('f1f1f1f1-0000-0000-0000-000000000002', '00001', '0001', '66666666-0000-0000-0000-000000000004', 'Amoxbrand 500 mg tablet', '00001000003', 5001, 1003, '2025-01-01 00:00:00', '2025-02-01 00:00:00', 'f1f1f1f1-0000-0000-0000-000000000002');
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, medication_name, ndc_id, gcn_seqno, medid, start_date, date_stopped, renew_parent_id) VALUES ('f1f1f1f1-0000-0000-0000-000000000003', '00001', '0002', '66666666-0000-0000-0000-000000000004', 'Amoxicillin 250 mg/5 mL suspension', '00001000002', 5002, 1002, '2026-01-01 00:00:00', NULL, 'f1f1f1f1-0000-0000-0000-000000000003');
-- Encounters: shared encounters are on for the mobile product in practice 0001. Vera Ulm has
-- only a past encounter, with an allergy; Ida Voss has today an unlocked and a locked mobile
-- encounter and a later unlocked one of another product.
INSERT INTO configuration_options (app_name, key_name, option_value, instance_name) VALUES ('Mobile', 'AllowSharedEncounters', 'true', '0001');
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000006', 'Ulm', 'Vera', NULL, '1966-06-06 00:00:00', NULL, NULL);
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000007', 'Voss', 'Ida', NULL, '1977-07-07 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000006', 0);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000007', 0);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('e7e7e7e7-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000006', '2026-01-10 10:00:00', 901, 'N', 'Mobile');
INSERT INTO allergy_mstr VALUES ('A901', 1, 'Penicillin');
INSERT INTO patient_allergy (uniq_id, enterprise_id, practice_id, person_id, enc_id, allergy_id, allergy_type_id) VALUES ('e8e8e8e8-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-000000000006', 'e7e7e7e7-0000-0000-0000-000000000001', 'A901', 1);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('e7e7e7e7-0000-0000-0000-000000000002', '00001', '0001', '66666666-0000-0000-0000-000000000007', datetime('now', 'localtime', 'start of day', '+1 minutes'), 902, 'N', 'Mobile');
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('e7e7e7e7-0000-0000-0000-000000000003', '00001', '0001', '66666666-0000-0000-0000-000000000007', datetime('now', 'localtime', 'start of day', '+2 minutes'), 903, 'Y', 'Mobile');
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('e7e7e7e7-0000-0000-0000-000000000004', '00001', '0001', '66666666-0000-0000-0000-000000000007', datetime('now', 'localtime', 'start of day', '+3 minutes'), 904, 'N', 'BFM');
-- E-prescribing: a patient with a medication, the prescribers' e-prescribing set-up, three pharmacies, the SureScripts settings and three refill requests of Main Street Pharmacy with their incoming messages
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, sex, address_line_1, city, state, zip, home_phone) VALUES ('66666666-0000-0000-0000-0000000000e1', 'Scriptson', 'Patty', NULL, '1985-03-04 00:00:00', 'F', '12 Elm St', 'Springfield', 'IL', '62701', '2175550123');
UPDATE provider_mstr SET national_provider_id = '1234567893', address_line_1 = '100 Clinic Rd', city = 'Springfield', state = 'IL', zip = '62701' WHERE provider_id = '22222222-0000-0000-0000-000000000001';
UPDATE provider_practice_mstr SET dea_nbr = 'AL1234563' WHERE provider_id = '22222222-0000-0000-0000-000000000001';
INSERT INTO erx_provider_mstr VALUES ('22222222-0000-0000-0000-000000000001', '0001', '6301875277001', '2175550199', NULL, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 9, 'N', NULL);
INSERT INTO erx_provider_mstr VALUES ('22222222-0000-0000-0000-000000000002', '0001', NULL, NULL, NULL, '2000-01-01 00:00:00', '2001-01-01 00:00:00', 0, 'N', NULL);
INSERT INTO pharmacy_mstr VALUES ('f1f1f1f1-0000-0000-0000-000000000001', 'Main Street Pharmacy', '1 Main St', '', 'Springfield', 'IL', '62701', '2175550101', '', '', '2175550102', '1234567', 'Pat Pill', '2000-01-01 00:00:00', '2099-12-31 00:00:00', NULL, NULL, 'N', 'N');
INSERT INTO pharmacy_mstr VALUES ('f1f1f1f1-0000-0000-0000-000000000002', 'Mail Meds', '9 Depot Way', '', 'Columbus', 'OH', '43004', '8005550100', '', '', '', '7654321', 'Max Mail', NULL, NULL, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 'Y', 'N');
INSERT INTO pharmacy_mstr VALUES ('f1f1f1f1-0000-0000-0000-000000000003', 'Old Corner Drug', '3 Corner St', '', 'Springfield', 'IL', '62702', '2175550300', '', '', '', '1111111', 'Olga Old', '2000-01-01 00:00:00', '2010-12-31 00:00:00', NULL, NULL, 'N', 'N');
INSERT INTO surescripts_settings VALUES ('galrano', 'secret', 'GalraNo', 'Back end', '1.0', 'Y');
INSERT INTO universal_preferences VALUES ('PersonDocumentSaveLocation', '/tmp');
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, provider_id, medication_name, brand_name, ndc_id, gcn_seqno, sig_desc, rx_special_instruction, rx_quantity, rx_refills, start_date, create_timestamp) VALUES ('9d9d9d9d-0000-0000-0000-000000000001', '00001', '0001', '66666666-0000-0000-0000-0000000000e1', '22222222-0000-0000-0000-000000000001', 'Amoxicillin 500 mg capsule', 'Amoxicillin', '00001000001', 5001, 'Take 1 capsule three times a day', '', '30', '1', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO surescripts_msg_import VALUES ('9a9a9a9a-0000-0000-0000-000000000001', 'RefillRequest', '10.6', '<Message xmlns="http://www.ncpdp.org/schema/SCRIPT" version="010" release="006"><Header><To Qualifier="P">mailto:6301875277001.spi@surescripts.com</To><From Qualifier="D">mailto:1234567.ncpdp@surescripts.com</From><MessageID>9a9a9a9a000000000000000000000001</MessageID><SentTime>2026-01-05T10:00:00.0Z</SentTime><TestMessage>1</TestMessage></Header><Body><RefillRequest><RxReferenceNumber>RX-1001</RxReferenceNumber><PrescriberOrderNumber>9d9d9d9d000000000000000000000001</PrescriberOrderNumber><Pharmacy><Identification><NCPDPID>1234567</NCPDPID></Identification><StoreName>Main Street Pharmacy</StoreName><Address><AddressLine1>1 Main St</AddressLine1><City>Springfield</City><State>IL</State><ZipCode>62701</ZipCode></Address><PhoneNumbers><Phone><Number>2175550101</Number><Qualifier>TE</Qualifier></Phone></PhoneNumbers></Pharmacy><Prescriber><Identification><SPI>6301875277001</SPI></Identification><ClinicName>Springfield Clinic</ClinicName><Name><LastName>Lee</LastName><FirstName>Ann</FirstName></Name><Specialty><SpecialtyCode>207Q00000X</SpecialtyCode><Qualifier>HPC</Qualifier></Specialty><PhoneNumbers><Phone><Number>2175550199</Number><Qualifier>TE</Qualifier></Phone></PhoneNumbers><TransactionSupport><ServiceLevel>NP</ServiceLevel><ServiceLevel>RF</ServiceLevel></TransactionSupport></Prescriber><Patient><Name><LastName>Scriptson</LastName><FirstName>Patty</FirstName></Name><Gender>F</Gender><DateOfBirth><Date>1985-03-04</Date></DateOfBirth></Patient><MedicationDispensed><DrugDescription>Amoxicillin 500 mg capsule</DrugDescription><DrugCoded><ProductCode>00001000001</ProductCode><ProductCodeQualifier>ND</ProductCodeQualifier><Strength>500</Strength><DosageForm>C25158</DosageForm><StrengthUnits>C28253</StrengthUnits></DrugCoded><Quantity><Qualifier>38</Qualifier><Value>30</Value></Quantity><DaysSupply>10</DaysSupply><Directions>Take 1 capsule three times a day</Directions><Refills><Qualifier>R</Qualifier><Quantity>2</Quantity></Refills><Substitutions>0</Substitutions><WrittenDate><Date>2026-01-01</Date></WrittenDate><LastFillDate><Date>2026-01-02</Date></LastFillDate></MedicationDispensed></RefillRequest></Body></Message>', '2026-01-05 10:00:00');
INSERT INTO erx_history (history_id, enrollment_type, msg_type, msg_xml, message_id, pharmacy_id, provider_id, person_id, create_timestamp) VALUES ('9e9e9e9e-0000-0000-0000-000000000001', 'Version8', 'RefillRequest', '', '9a9a9a9a-0000-0000-0000-000000000001', 'f1f1f1f1-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', '66666666-0000-0000-0000-0000000000e1', '2026-01-05 10:00:00');
INSERT INTO user_todo_list (task_id, enterprise_id, practice_id, user_id, task_subj, task_completed, task_deleted, pat_acct_id, pat_item_type) VALUES ('9c9c9c9c-0000-0000-0000-000000000001', '00001', '0001', 99, 'Refill request', 'N', 'N', '66666666-0000-0000-0000-0000000000e1', 'R');
INSERT INTO erx_refill_request (request_id, person_id, provider_id, status, pharmacy_id, message_id, workflow_task_id, ndc_id, dea_class, requested_med, sig, requested_amount, days_supply, requested_refill_quantity, last_fill_date, notes, create_timestamp) VALUES ('9b9b9b9b-0000-0000-0000-000000000001', '66666666-0000-0000-0000-0000000000e1', '22222222-0000-0000-0000-000000000001', NULL, 'f1f1f1f1-0000-0000-0000-000000000001', '9a9a9a9a-0000-0000-0000-000000000001', '9c9c9c9c-0000-0000-0000-000000000001', '00001000001', '0', 'Amoxicillin 500 mg capsule', 'Take 1 capsule three times a day', '30', '10', '2', '20260102', 'Patient asks for a refill', '2026-01-05 10:01:00');
INSERT INTO surescripts_msg_import VALUES ('9a9a9a9a-0000-0000-0000-000000000002', 'RefillRequest', '10.6', '<Message xmlns="http://www.ncpdp.org/schema/SCRIPT" version="010" release="006"><Header><To Qualifier="P">mailto:6301875277001.spi@surescripts.com</To><From Qualifier="D">mailto:1234567.ncpdp@surescripts.com</From><MessageID>9a9a9a9a000000000000000000000002</MessageID><SentTime>2026-01-05T10:00:00.0Z</SentTime><TestMessage>1</TestMessage></Header><Body><RefillRequest><RxReferenceNumber>RX-1002</RxReferenceNumber><PrescriberOrderNumber>9d9d9d9d000000000000000000000001</PrescriberOrderNumber><Pharmacy><Identification><NCPDPID>1234567</NCPDPID></Identification><StoreName>Main Street Pharmacy</StoreName><Address><AddressLine1>1 Main St</AddressLine1><City>Springfield</City><State>IL</State><ZipCode>62701</ZipCode></Address><PhoneNumbers><Phone><Number>2175550101</Number><Qualifier>TE</Qualifier></Phone></PhoneNumbers></Pharmacy><Prescriber><Identification><SPI>6301875277001</SPI></Identification><ClinicName>Springfield Clinic</ClinicName><Name><LastName>Lee</LastName><FirstName>Ann</FirstName></Name><Specialty><SpecialtyCode>207Q00000X</SpecialtyCode><Qualifier>HPC</Qualifier></Specialty><PhoneNumbers><Phone><Number>2175550199</Number><Qualifier>TE</Qualifier></Phone></PhoneNumbers><TransactionSupport><ServiceLevel>NP</ServiceLevel><ServiceLevel>RF</ServiceLevel></TransactionSupport></Prescriber><Patient><Name><LastName>Scriptson</LastName><FirstName>Patty</FirstName></Name><Gender>F</Gender><DateOfBirth><Date>1985-03-04</Date></DateOfBirth></Patient><MedicationDispensed><DrugDescription>Amoxicillin 500 mg capsule</DrugDescription><DrugCoded><ProductCode>00001000001</ProductCode><ProductCodeQualifier>ND</ProductCodeQualifier><Strength>500</Strength><DosageForm>C25158</DosageForm><StrengthUnits>C28253</StrengthUnits></DrugCoded><Quantity><Qualifier>38</Qualifier><Value>30</Value></Quantity><DaysSupply>10</DaysSupply><Directions>Take 1 capsule three times a day</Directions><Refills><Qualifier>R</Qualifier><Quantity>2</Quantity></Refills><Substitutions>0</Substitutions><WrittenDate><Date>2026-01-01</Date></WrittenDate><LastFillDate><Date>2026-01-02</Date></LastFillDate></MedicationDispensed></RefillRequest></Body></Message>', '2026-01-05 10:00:00');
INSERT INTO erx_history (history_id, enrollment_type, msg_type, msg_xml, message_id, pharmacy_id, provider_id, person_id, create_timestamp) VALUES ('9e9e9e9e-0000-0000-0000-000000000002', 'Version8', 'RefillRequest', '', '9a9a9a9a-0000-0000-0000-000000000002', 'f1f1f1f1-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', '66666666-0000-0000-0000-0000000000e1', '2026-01-05 10:00:00');
INSERT INTO user_todo_list (task_id, enterprise_id, practice_id, user_id, task_subj, task_completed, task_deleted, pat_acct_id, pat_item_type) VALUES ('9c9c9c9c-0000-0000-0000-000000000002', '00001', '0001', 99, 'Refill request', 'N', 'N', '66666666-0000-0000-0000-0000000000e1', 'R');
INSERT INTO erx_refill_request (request_id, person_id, provider_id, status, pharmacy_id, message_id, workflow_task_id, ndc_id, dea_class, requested_med, sig, requested_amount, days_supply, requested_refill_quantity, last_fill_date, notes, create_timestamp) VALUES ('9b9b9b9b-0000-0000-0000-000000000002', '66666666-0000-0000-0000-0000000000e1', '22222222-0000-0000-0000-000000000001', NULL, 'f1f1f1f1-0000-0000-0000-000000000001', '9a9a9a9a-0000-0000-0000-000000000002', '9c9c9c9c-0000-0000-0000-000000000002', '00001000001', '0', 'Amoxicillin 500 mg capsule', 'Take 1 capsule three times a day', '30', '10', '2', '20260102', 'Patient asks for a refill', '2026-01-05 10:02:00');
INSERT INTO surescripts_msg_import VALUES ('9a9a9a9a-0000-0000-0000-000000000003', 'RefillRequest', '10.6', '<Message xmlns="http://www.ncpdp.org/schema/SCRIPT" version="010" release="006"><Header><To Qualifier="P">mailto:6301875277001.spi@surescripts.com</To><From Qualifier="D">mailto:1234567.ncpdp@surescripts.com</From><MessageID>9a9a9a9a000000000000000000000003</MessageID><SentTime>2026-01-05T10:00:00.0Z</SentTime><TestMessage>1</TestMessage></Header><Body><RefillRequest><RxReferenceNumber>RX-1003</RxReferenceNumber><PrescriberOrderNumber>9d9d9d9d000000000000000000000001</PrescriberOrderNumber><Pharmacy><Identification><NCPDPID>1234567</NCPDPID></Identification><StoreName>Main Street Pharmacy</StoreName><Address><AddressLine1>1 Main St</AddressLine1><City>Springfield</City><State>IL</State><ZipCode>62701</ZipCode></Address><PhoneNumbers><Phone><Number>2175550101</Number><Qualifier>TE</Qualifier></Phone></PhoneNumbers></Pharmacy><Prescriber><Identification><SPI>6301875277001</SPI></Identification><ClinicName>Springfield Clinic</ClinicName><Name><LastName>Lee</LastName><FirstName>Ann</FirstName></Name><Specialty><SpecialtyCode>207Q00000X</SpecialtyCode><Qualifier>HPC</Qualifier></Specialty><PhoneNumbers><Phone><Number>2175550199</Number><Qualifier>TE</Qualifier></Phone></PhoneNumbers><TransactionSupport><ServiceLevel>NP</ServiceLevel><ServiceLevel>RF</ServiceLevel></TransactionSupport></Prescriber><Patient><Name><LastName>Scriptson</LastName><FirstName>Patty</FirstName></Name><Gender>F</Gender><DateOfBirth><Date>1985-03-04</Date></DateOfBirth></Patient><MedicationDispensed><DrugDescription>Oxycodone-acetaminophen 10-325 mg tablet</DrugDescription><DrugCoded><ProductCode>00001000004</ProductCode><ProductCodeQualifier>ND</ProductCodeQualifier><Strength>10-325</Strength><DosageForm>C25158</DosageForm><StrengthUnits>C28253</StrengthUnits></DrugCoded><Quantity><Qualifier>38</Qualifier><Value>30</Value></Quantity><DaysSupply>10</DaysSupply><Directions>Take 1 capsule three times a day</Directions><Refills><Qualifier>R</Qualifier><Quantity>0</Quantity></Refills><Substitutions>0</Substitutions><WrittenDate><Date>2026-01-01</Date></WrittenDate><LastFillDate><Date>2026-01-02</Date></LastFillDate></MedicationDispensed></RefillRequest></Body></Message>', '2026-01-05 10:00:00');
INSERT INTO erx_history (history_id, enrollment_type, msg_type, msg_xml, message_id, pharmacy_id, provider_id, person_id, create_timestamp) VALUES ('9e9e9e9e-0000-0000-0000-000000000003', 'Version8', 'RefillRequest', '', '9a9a9a9a-0000-0000-0000-000000000003', 'f1f1f1f1-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', '66666666-0000-0000-0000-0000000000e1', '2026-01-05 10:00:00');
INSERT INTO user_todo_list (task_id, enterprise_id, practice_id, user_id, task_subj, task_completed, task_deleted, pat_acct_id, pat_item_type) VALUES ('9c9c9c9c-0000-0000-0000-000000000003', '00001', '0001', 99, 'Refill request', 'N', 'N', '66666666-0000-0000-0000-0000000000e1', 'R');
INSERT INTO erx_refill_request (request_id, person_id, provider_id, status, pharmacy_id, message_id, workflow_task_id, ndc_id, dea_class, requested_med, sig, requested_amount, days_supply, requested_refill_quantity, last_fill_date, notes, create_timestamp) VALUES ('9b9b9b9b-0000-0000-0000-000000000003', '66666666-0000-0000-0000-0000000000e1', '22222222-0000-0000-0000-000000000001', NULL, 'f1f1f1f1-0000-0000-0000-000000000001', '9a9a9a9a-0000-0000-0000-000000000003', '9c9c9c9c-0000-0000-0000-000000000003', '00001000004', '2', 'Oxycodone-acetaminophen 10-325 mg tablet', 'Take 1 capsule three times a day', '30', '10', '0', '20260102', 'Patient asks for a refill', '2026-01-05 10:03:00');
-- Problem list: pdoc's group 6 grants what cdoc's group 5 does and, in the Normal token (seq_no 6),
-- every right on the problem list (position 25). Nora Ward has today an unlocked mobile encounter and a current pseudoephedrine
-- medication (contraindicated with hypertension); the practice's risk-adjust indicator is a
-- lower-case y with spaces; one diagnosis status and one severity.
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-000000000008', 'Ward', 'Nora', 'J', '1950-08-08 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-000000000008', 0);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('e7e7e7e7-0000-0000-0000-000000000008', '00001', '0001', '66666666-0000-0000-0000-000000000008', datetime('now', 'localtime', 'start of day', '+1 minutes'), 908, 'N', 'Mobile');
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, ndc_id, gcn_seqno, date_stopped, selected_generic_ind) VALUES ('d2d2d2d2-0000-0000-0000-000000000008', '00001', '0001', '66666666-0000-0000-0000-000000000008', '00001000013', 5013, NULL, 'N');
INSERT INTO practice_preferences VALUES ('0001', 'RiskAdjustIndicator', ' y ');
INSERT INTO diagnosis_status_mstr VALUES ('5a5a5a5a-0000-0000-0000-000000000001', 'Active', NULL, 'N');
INSERT INTO diagnosis_severity_mstr VALUES ('5b5b5b5b-0000-0000-0000-000000000001', 'Moderate', NULL, 'N');
INSERT INTO user_mstr VALUES (13, 'pdoc', 'ENC-pdoc', 'Ivo', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups VALUES (6, '00001', '0001', 'Problem list');
INSERT INTO user_group_xref VALUES (13, 6);
INSERT INTO security_group_perms SELECT 6, seq_no, CASE seq_no WHEN 6 THEN hex(zeroblob(12)) || '0F' ELSE info END FROM security_group_perms WHERE group_id = 5;
-- Patient procedures (PatientProcedureTests): Pike, with a procedure on a locked encounter
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-0000000000f1', 'Pike', 'Otto', NULL, '1971-07-01 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-0000000000f1', 0);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('e7e7e7e7-0000-0000-0000-0000000000f1', '00001', '0001', '66666666-0000-0000-0000-0000000000f1', '2026-01-12 10:00:00', 961, 'Y', 'Mobile');
INSERT INTO patient_procedure (uniq_id, enterprise_id, practice_id, person_id, enc_id, enc_timestamp, provider_id, location_id, service_date, service_item_id, service_item_desc, units, amount, delete_ind) VALUES ('e9e9e9e9-0000-0000-0000-0000000000f1', '00001', '0001', '66666666-0000-0000-0000-0000000000f1', 'e7e7e7e7-0000-0000-0000-0000000000f1', '2026-01-12 10:00:00', '22222222-0000-0000-0000-000000000001', '11111111-0000-0000-0000-000000000001', '20260112', '99213', 'Office visit est. moderate', 1, 120, 'N');
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('66666666-0000-0000-0000-0000000000f2', 'Quade', 'Ida', NULL, '1980-02-02 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', '66666666-0000-0000-0000-0000000000f2', 0);
-- prdoc: the Charts group, and group 7, whose Default token (seq_no 5) grants view, add, update
-- and delete of patient procedures (position 26)
INSERT INTO user_mstr VALUES (14, 'prdoc', 'ENC-prdoc', 'Per', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups VALUES (7, '00001', '0001', 'Procedures');
INSERT INTO user_group_xref VALUES (14, 5);
INSERT INTO user_group_xref VALUES (14, 7);
INSERT INTO security_group_perms VALUES (7, 1, ''), (7, 2, ''), (7, 3, ''), (7, 4, '');
INSERT INTO security_group_perms VALUES (7, 5, hex(zeroblob(13)) || 'F');
-- rdoc: group 8 grants every chart item (token 14) and the lab orders and results item,
-- position 60 of the Generic token (seq_no 9).
INSERT INTO user_mstr VALUES (16, 'rdoc', 'ENC-rdoc', 'Rob', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups VALUES (8, '00001', '0001', 'Labs');
INSERT INTO user_group_xref VALUES (16, 8);
INSERT INTO security_group_perms VALUES (8, 1, ''), (8, 2, ''), (8, 3, ''), (8, 4, ''), (8, 5, ''), (8, 6, ''), (8, 7, ''), (8, 8, ''), (8, 9, '0000000000000000000000000000000000000000000000000000000000001000000000'), (8, 10, ''), (8, 11, ''), (8, 12, ''), (8, 13, '');
INSERT INTO security_group_perms VALUES (8, 14, '1111111111111111111111111111111111111111111111111111111111111111111111');
-- Orders and results: Rita Quill has a lab order in practice 0001 with two panels, a
-- lipid panel with a normal and a high result and a glucose panel.
INSERT INTO lab_nor (order_num, enterprise_id, practice_id, person_id, enc_id, ufo_num, delete_ind, order_type, test_desc, create_timestamp, created_by, modified_by, signoff_comments_ind, documents_ind, create_timestamp_tz) VALUES ('e4e4e4e4-0000-0000-0000-000000000015', '00001', '0001', '66666666-0000-0000-0000-000000000004', 'eeeeeeee-0000-0000-0000-000000000015', 'U15', 'N', 'D', 'Lipid and glucose', '2026-03-02 08:00:00', 12, 12, 'N', 'N', 0);
INSERT INTO lab_results_obr_p (unique_obr_num, ngn_order_num, obs_batt_id, test_desc, coll_date_time, create_timestamp, order_result_stat, delete_ind, coll_date_time_tz, create_timestamp_tz, date_time_reported, date_time_reported_tz) VALUES ('e5e5e5e5-0000-0000-0000-000000000001', 'e4e4e4e4-0000-0000-0000-000000000015', 'LIPID', 'Lipid panel', '2026-03-02 08:10:00', '2026-03-02 12:00:00', 'F', 'N', 0, 0, '2026-03-02 12:00:00', 0);
INSERT INTO lab_results_obr_p (unique_obr_num, ngn_order_num, obs_batt_id, test_desc, coll_date_time, create_timestamp, order_result_stat, delete_ind, coll_date_time_tz, create_timestamp_tz, date_time_reported, date_time_reported_tz) VALUES ('e5e5e5e5-0000-0000-0000-000000000002', 'e4e4e4e4-0000-0000-0000-000000000015', 'GLU', 'Glucose', '2026-03-02 08:10:00', '2026-03-02 11:00:00', 'F', 'N', 0, 0, '2026-03-02 12:00:00', 0);
INSERT INTO lab_results_obx (unique_obr_num, obs_id, result_desc, clinical_name, observ_value, abnorm_flags, units, ref_range, obx_seq_num, result_seq_num, obs_date_time, create_timestamp, observ_result_stat, delete_ind, obs_date_time_tz, comment_ind) VALUES ('e5e5e5e5-0000-0000-0000-000000000001', 'CHOL', 'Cholesterol', 'Cholesterol', '240', 'H', 'mg/dL', '<200', 1, 1, '2026-03-02 11:30:00', '2026-03-02 12:00:00', 'F', 'N', 0, 'N');
INSERT INTO lab_results_obx (unique_obr_num, obs_id, result_desc, clinical_name, observ_value, abnorm_flags, units, ref_range, obx_seq_num, result_seq_num, obs_date_time, create_timestamp, observ_result_stat, delete_ind, obs_date_time_tz, comment_ind) VALUES ('e5e5e5e5-0000-0000-0000-000000000001', 'HDL', 'HDL', 'HDL', '55', 'N', 'mg/dL', '>40', 2, 2, '2026-03-02 11:30:00', '2026-03-02 12:00:00', 'F', 'N', 0, 'N');
INSERT INTO lab_results_obx (unique_obr_num, obs_id, result_desc, clinical_name, observ_value, abnorm_flags, units, ref_range, obx_seq_num, result_seq_num, obs_date_time, create_timestamp, observ_result_stat, delete_ind, obs_date_time_tz, comment_ind) VALUES ('e5e5e5e5-0000-0000-0000-000000000002', 'GLU', 'Glucose', 'Glucose', '90', '', 'mg/dL', '70-99', 1, 1, '2026-03-02 10:30:00', '2026-03-02 11:00:00', 'F', 'N', 0, 'N');
-- Problem-list and allergy patients with no encounter yet.
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('a0000000-0000-0000-0000-000000000001', 'Xu', 'Lin', NULL, '1975-05-05 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a0000000-0000-0000-0000-000000000001', 0);
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('a0000000-0000-0000-0000-000000000002', 'Yoon', 'Mi', NULL, '1982-02-02 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a0000000-0000-0000-0000-000000000002', 0);
-- Allergies (PatientAllergyTests): adoc's group 40 grants what cdoc's group 5 does and, in the
-- Modality token (seq_no 8), every right on allergies (position 23). Ada Alder takes sulfamethoxazole
-- sodium, has today an unlocked mobile encounter and, on a past one, an active and a resolved allergy.
-- The sulfonamide class (allergy group 4201) holds sulfamethoxazole (4001, its sodium salt 4002 has it
-- as root) and sulfadiazine (4003).
INSERT INTO user_mstr VALUES (40, 'adoc', 'ENC-adoc', 'Ivy', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups VALUES (40, '00001', '0001', 'Allergies');
INSERT INTO user_group_xref VALUES (40, 40);
INSERT INTO security_group_perms SELECT 40, seq_no, CASE seq_no WHEN 8 THEN hex(zeroblob(11)) || '0F' ELSE info END FROM security_group_perms WHERE group_id = 5;
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('a3000000-0000-0000-0000-000000000001', 'Alder', 'Ada', NULL, '1970-04-04 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a3000000-0000-0000-0000-000000000001', 0);
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('a3000000-0000-0000-0000-0000000000e1', '00001', '0001', 'a3000000-0000-0000-0000-000000000001', datetime('now', 'localtime', 'start of day', '+1 minutes'), 4001, 'N', 'Mobile');
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('a3000000-0000-0000-0000-0000000000e2', '00001', '0001', 'a3000000-0000-0000-0000-000000000001', '2026-01-05 10:00:00', 4002, 'N', 'Mobile');
INSERT INTO hictbl VALUES (4001, 4001, 'sulfamethoxazole'), (4002, 4001, 'sulfamethoxazole sodium'), (4003, 4003, 'sulfadiazine');
INSERT INTO hiclseqnohic VALUES (4100, 4002);
INSERT INTO dammstr VALUES (4001, 4201, 4301), (4003, 4201, 4301);
INSERT INTO damagcdesc VALUES (4201, 'Sulfonamides');
INSERT INTO damacsdesc VALUES (4301, 'Sulfa drugs');
INSERT INTO allergy_mstr VALUES ('4201', 2, 'Sulfonamide antibacterials'), ('4001', 1, 'Sulfamethoxazole'), ('4003', 1, 'Sulfadiazine'), ('A4001', 4, 'Latex'), ('A4002', 4, 'Peanuts');
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, medication_name, gcn_seqno, hicl_seqno, date_stopped) VALUES ('a3000000-0000-0000-0000-000000000021', '00001', '0001', 'a3000000-0000-0000-0000-000000000001', 'Sulfamethoxazole sodium 800 mg tablet', 4500, 4100, NULL);
INSERT INTO patient_allergy (uniq_id, enterprise_id, practice_id, person_id, enc_id, allergy_id, allergy_type_id, date_onset, date_resolved) VALUES ('a3000000-0000-0000-0000-000000000031', '00001', '0001', 'a3000000-0000-0000-0000-000000000001', 'a3000000-0000-0000-0000-0000000000e2', 'A4001', 4, '20200101', ''), ('a3000000-0000-0000-0000-000000000032', '00001', '0001', 'a3000000-0000-0000-0000-000000000001', 'a3000000-0000-0000-0000-0000000000e2', 'A4002', 4, '20100101', '20150101');
INSERT INTO allergy_rxns_mstr VALUES (4001, 'Hives', NULL, 'N'), (4002, 'Wheezing', NULL, 'N'), (4003, 'Old rash', NULL, 'Y');
INSERT INTO code_tables VALUES ('Allergy_Severity', '4001', 'Mild', 'N', NULL), ('Allergy_Severity', '4002', 'Severe', 'N', NULL), ('Allergy_Severity', '4003', 'Retired', 'Y', NULL);
-- Document-imaging (ICS) services: two document types of practice 0001; Ivy, with a person
-- number, a medical record number and an encounter number, and Kay, whose driver licence scan fills
-- index field a4..f2.
INSERT INTO doc_type_mstr (doc_type_id, description, doc_type_nbr, enterprise_id, practice_id) VALUES ('a4000000-0000-0000-0000-0000000000d1', 'Consent form', 5001, '00001', '0001'), ('a4000000-0000-0000-0000-0000000000d2', 'Driver licence', 5002, '00001', '0001');
INSERT INTO person (person_id, last_name, first_name, person_nbr) VALUES ('a4000000-0000-0000-0000-000000000001', 'Indexer', 'Ivy', 'P5001'), ('a4000000-0000-0000-0000-000000000002', 'Keller', 'Kay', 'P5002');
INSERT INTO patient (enterprise_id, practice_id, person_id, med_rec_nbr) VALUES ('00001', '0001', 'a4000000-0000-0000-0000-000000000001', 'MRN5001');
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_nbr) VALUES ('a4000000-0000-0000-0000-0000000000e1', '00001', '0001', 'a4000000-0000-0000-0000-000000000001', 5001);
INSERT INTO document (document_id, enterprise_id, practice_id, doc_type_id, doc_number, description, delete_ind) VALUES ('a4000000-0000-0000-0000-0000000000c1', '00001', '0001', 'a4000000-0000-0000-0000-0000000000d2', 5001, 'Licence front', 'N');
INSERT INTO index_value (document_id, doc_field_id, person_id) VALUES ('a4000000-0000-0000-0000-0000000000c1', 'a4000000-0000-0000-0000-0000000000f2', 'a4000000-0000-0000-0000-000000000002');
-- Refill requests through ErxRefillManager (ErxRefillTests): rxdoc's group 30 grants what
-- cdoc's group 5 does; Rhea Refill takes amoxicillin and warfarin, and Main Street Pharmacy asks
-- to refill her amoxicillin twice (the messages are Patty Scriptson's first one, renamed).
INSERT INTO user_mstr (user_id, login_id, password, first_name, last_name, mi, delete_ind, privacy_level) VALUES (30, 'rxdoc', 'ENC-rxdoc', 'Rex', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups (group_id, enterprise_id, practice_id, group_name) VALUES (30, '00001', '0001', 'Refills');
INSERT INTO user_group_xref (user_id, group_id) VALUES (30, 30);
INSERT INTO security_group_perms (group_id, seq_no, info) SELECT 30, seq_no, info FROM security_group_perms WHERE group_id = 5;
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, sex) VALUES ('a2000000-0000-0000-0000-000000000001', 'Refill', 'Rhea', NULL, '1980-02-03 00:00:00', 'F');
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a2000000-0000-0000-0000-000000000001', 0);
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, provider_id, medication_name, brand_name, generic_name, ndc_id, gcn_seqno, hicl_seqno, sig_desc, rx_quantity, rx_refills, start_date, date_stopped, renew_parent_id, create_timestamp) VALUES ('a2000000-0000-0000-0000-0000000000d1', '00001', '0001', 'a2000000-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', 'Amoxicillin 500 mg capsule', 'Amoxicillin', 'amoxicillin', '00001000001', 5001, 601, 'Take 1 capsule three times a day', '30', '2', '2026-01-01 00:00:00', '2026-01-10 00:00:00', 'a2000000-0000-0000-0000-0000000000d1', '2026-01-01 00:00:00');
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, medication_name, brand_name, ndc_id, gcn_seqno, hicl_seqno, start_date, renew_parent_id, create_timestamp) VALUES ('a2000000-0000-0000-0000-0000000000d2', '00001', '0001', 'a2000000-0000-0000-0000-000000000001', 'Warfarin 5 mg tablet', 'Coumabrand', '00001000011', 5011, 611, '2025-06-01 00:00:00', 'a2000000-0000-0000-0000-0000000000d2', '2025-06-01 00:00:00');
INSERT INTO surescripts_msg_import (message_id, msg_type, msg_version, msg_xml, create_timestamp) SELECT 'a2000000-0000-0000-0000-0000000000a' || n, msg_type, msg_version, replace(replace(replace(msg_xml, '9a9a9a9a000000000000000000000001', 'a20000000000000000000000000000a' || n), 'Scriptson', 'Refill'), 'Patty', 'Rhea'), create_timestamp FROM surescripts_msg_import, (SELECT 1 AS n UNION SELECT 2) WHERE message_id = '9a9a9a9a-0000-0000-0000-000000000001';
INSERT INTO user_todo_list (task_id, enterprise_id, practice_id, user_id, task_subj, task_completed, task_deleted, pat_acct_id, pat_item_type) VALUES ('a2000000-0000-0000-0000-0000000000c1', '00001', '0001', 30, 'Refill request', 'N', 'N', 'a2000000-0000-0000-0000-000000000001', 'R'), ('a2000000-0000-0000-0000-0000000000c2', '00001', '0001', 30, 'Refill request', 'N', 'N', 'a2000000-0000-0000-0000-000000000001', 'R');
INSERT INTO erx_refill_request (request_id, person_id, provider_id, status, pharmacy_id, message_id, workflow_task_id, ndc_id, dea_class, requested_med, sig, requested_amount, days_supply, requested_refill_quantity, last_fill_date, create_timestamp) SELECT 'a2000000-0000-0000-0000-0000000000b' || n, 'a2000000-0000-0000-0000-000000000001', '22222222-0000-0000-0000-000000000001', NULL, 'f1f1f1f1-0000-0000-0000-000000000001', 'a2000000-0000-0000-0000-0000000000a' || n, 'a2000000-0000-0000-0000-0000000000c' || n, '00001000001', '0', 'Amoxicillin 500 mg capsule', 'Take 1 capsule three times a day', '30', '10', '2', '20260102', '2026-01-05 10:0' || n || ':00' FROM (SELECT 1 AS n UNION SELECT 2);
-- Medication list, prescriptions and e-prescribing through PatientMedicationManager (PatientMedicationTests).
-- mdoc's group 20 grants every right on medications (Encounter token, seq_no 7, position 24) and, in the All token
-- (seq_no 14), the operations "create encounter" (29) and "sig required" (70). Max Medley has today an unlocked mobile
-- encounter. Mia Medley is 100 days old and weighs 11.023113109243878 lb (5 kg); her pharmacies are Main Street Pharmacy
-- and Old Corner Drug, and she has a current amoxicillin prescription. GCN 2001 has a dose by weight (10-20 mg/kg a day);
-- Lee's private favourites hold warfarin with quantity and refills.
INSERT INTO user_mstr VALUES (20, 'mdoc', 'ENC-mdoc', 'Mel', 'Doe', NULL, 'N', 0);
INSERT INTO security_groups VALUES (20, '00001', '0001', 'Medications');
INSERT INTO user_group_xref VALUES (20, 20);
INSERT INTO security_group_perms VALUES (20, 1, ''), (20, 2, ''), (20, 3, ''), (20, 4, ''), (20, 5, ''), (20, 6, ''), (20, 7, hex(zeroblob(12)) || 'F'), (20, 8, ''), (20, 9, ''), (20, 10, ''), (20, 11, ''), (20, 12, ''), (20, 13, ''), (20, 14, substr(hex(zeroblob(15)), 1, 29) || '1' || hex(zeroblob(20)) || '1');
INSERT INTO person (person_id, last_name, first_name, date_of_birth, sex, address_line_1, city, state, zip) VALUES ('a1000000-0000-0000-0000-000000000001', 'Medley', 'Max', '1980-05-05 00:00:00', 'M', '5 Oak St', 'Springfield', 'IL', '62701');
INSERT INTO person (person_id, last_name, first_name, date_of_birth, sex, address_line_1, city, state, zip) VALUES ('a1000000-0000-0000-0000-000000000002', 'Medley', 'Mia', datetime('now', 'localtime', 'start of day', '-100 days'), 'F', '5 Oak St', 'Springfield', 'IL', '62701');
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a1000000-0000-0000-0000-000000000001', 0);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level, pharmacy_code_1_id, pharmacy_code_2_id) VALUES ('00001', '0001', 'a1000000-0000-0000-0000-000000000002', 0, 'f1f1f1f1-0000-0000-0000-000000000001', 'f1f1f1f1-0000-0000-0000-000000000003');
INSERT INTO patient_encounter (enc_id, enterprise_id, practice_id, person_id, enc_timestamp, enc_nbr, locked_ind, source_product_id) VALUES ('a1000000-0000-0000-0000-000000000011', '00001', '0001', 'a1000000-0000-0000-0000-000000000001', datetime('now', 'localtime', 'start of day', '+1 minutes'), 2001, 'N', 'Mobile');
INSERT INTO vital_signs_ (seq_no, enc_id, person_id, create_timestamp, weight_lb) VALUES ('a1000000-0000-0000-0000-000000000031', 'a1000000-0000-0000-0000-000000000012', 'a1000000-0000-0000-0000-000000000002', datetime('now', 'localtime', 'start of day'), 11.023113109243878);
INSERT INTO patient_medication (uniq_id, enterprise_id, practice_id, person_id, provider_id, location_id, medication_name, brand_name, generic_name, selected_generic_ind, ndc_id, medid, gcn_seqno, hicl_seqno, sig_desc, rx_special_instruction, rx_quantity, rx_refills, start_date, renew_parent_id, create_timestamp) VALUES ('a1000000-0000-0000-0000-000000000021', '00001', '0001', 'a1000000-0000-0000-0000-000000000002', '22222222-0000-0000-0000-000000000001', '11111111-0000-0000-0000-000000000001', 'Amoxicillin 500 mg capsule', 'Amoxicillin', 'amoxicillin', 'Y', '00001000001', 1001, 5001, 601, 'Take 1 capsule daily', '', '10', '0', datetime('now', 'localtime', 'start of day'), 'a1000000-0000-0000-0000-000000000021', datetime('now', 'localtime'));
INSERT INTO dosing_pediatric (gcn_seqno, min_age, max_age, min_quantity, max_quantity, dose_units, drug_form) VALUES (2001, 0, 6570, 10, 20, 'MG/KG/DAY', 'suspension');
INSERT INTO provider_order (provider_order_id, order_group_id, ndc_id, sig_desc, quantity, refills, generic_ok_ind) VALUES ('a1000000-0000-0000-0000-000000000041', 'bbbbbbbb-0000-0000-0000-000000000001', '00001000011', 'Take 1 tablet daily', '30', 3, 'Y');
-- Phone-call note (PhoneCallTests): Phil Fone, a patient of practice 0001 with no encounter yet.
INSERT INTO person (person_id, last_name, first_name, middle_name, date_of_birth, home_phone, ssn) VALUES ('a5000000-0000-0000-0000-000000000001', 'Fone', 'Phil', NULL, '1970-03-03 00:00:00', NULL, NULL);
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a5000000-0000-0000-0000-000000000001', 0);
-- A medication added from a search result: Ann, with no medications
INSERT INTO person (person_id, last_name, first_name, date_of_birth, sex) VALUES ('a6000000-0000-0000-0000-000000000001', 'Search', 'Ann', '1975-01-01 00:00:00', 'F');
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a6000000-0000-0000-0000-000000000001', 0);

-- Deletes refused on a locked encounter: Lock, for a diagnosis, and Lund, for an allergy
INSERT INTO person (person_id, last_name, first_name, date_of_birth, sex) VALUES ('a7000000-0000-0000-0000-000000000002', 'Lock', 'Lars', '1960-02-02 00:00:00', 'M'), ('a7000000-0000-0000-0000-000000000003', 'Lund', 'Liv', '1961-03-03 00:00:00', 'F');
INSERT INTO patient (enterprise_id, practice_id, person_id, privacy_level) VALUES ('00001', '0001', 'a7000000-0000-0000-0000-000000000002', 0), ('00001', '0001', 'a7000000-0000-0000-0000-000000000003', 0);
