-- The main database's schema: the tables and columns that the code's SQL names.
-- Security and users
CREATE TABLE user_mstr (user_id int PRIMARY KEY, login_id varchar(30), password varchar(100), first_name varchar(30), last_name varchar(30), mi varchar(1), delete_ind char(1), privacy_level int);
CREATE TABLE security_groups (group_id int PRIMARY KEY, enterprise_id char(5), practice_id char(4), group_name varchar(50));
CREATE TABLE user_group_xref (user_id int, group_id int);
CREATE TABLE security_group_perms (group_id int, seq_no int, info varchar(255));
-- Organisation
CREATE TABLE enterprise (enterprise_id char(5) PRIMARY KEY, enterprise_name varchar(40), delete_ind char(1));
CREATE TABLE practice (practice_id char(4) PRIMARY KEY, enterprise_id char(5), practice_name varchar(40), delete_ind char(1));
CREATE TABLE location_mstr (location_id uniqueidentifier PRIMARY KEY, location_name varchar(40), delete_ind char(1));
CREATE TABLE practice_location_xref (practice_id char(4), location_id uniqueidentifier);
CREATE TABLE provider_mstr (provider_id uniqueidentifier PRIMARY KEY, first_name varchar(30), last_name varchar(30), middle_name varchar(30), degree varchar(10), description varchar(80), delete_ind char(1));
CREATE TABLE provider_practice_mstr (provider_id uniqueidentifier, enterprise_id char(5), practice_id char(4), attending_ind char(1), delete_ind char(1));
CREATE TABLE provider_location_xref (provider_id uniqueidentifier, location_id uniqueidentifier);
-- Time zones
CREATE TABLE timezone_xref (zone_name varchar(64), windows_zone_name varchar(64));
CREATE TABLE timezone_locations (zone_name varchar(64), country_code char(2));
CREATE TABLE country_codes (code char(2) PRIMARY KEY, display_name varchar(64));
-- Preferences and configuration
CREATE TABLE universal_preferences (item_name varchar(64) PRIMARY KEY, item_value varchar(255));
CREATE TABLE user_pref (enterprise_id char(5), practice_id char(4), user_id int, item_name varchar(64), item_value varchar(255));
CREATE TABLE configuration_options (app_name varchar(30), key_name varchar(64), option_value varchar(255));
CREATE TABLE version (product_id varchar(10), version varchar(20), delete_ind char(1), create_timestamp datetime);
CREATE TABLE license_mstr (product_id varchar(10), license_key varchar(255));
-- Audit trail and significant events
CREATE TABLE audit_events (audit_id INTEGER PRIMARY KEY, session_id varchar(36), category varchar(30), event_name varchar(60), details text, create_timestamp datetime);
CREATE TABLE sig_events (event_id INTEGER PRIMARY KEY, session_id varchar(36), category varchar(30), event_name varchar(60), details text, create_timestamp datetime);
CREATE TABLE practice_preferences (practice_id char(4), item_name varchar(64), item_value varchar(255));
CREATE TABLE practice_defaults (practice_id char(4), item_name varchar(64), item_value varchar(255));
-- Diagnosis master
CREATE TABLE diagnosis_code_mstr (code_lib_id uniqueidentifier, diagnosis_code_id varchar(20), icd9cm_code_id varchar(20), description varchar(255), user_description varchar(255), delete_ind char(1));
CREATE TABLE icd9cm_code_mstr (icd9cm_code_id varchar(20) PRIMARY KEY, risk_adjust_code_ind char(1), delete_ind char(1));
-- Persons and patients
CREATE TABLE person (person_id uniqueidentifier PRIMARY KEY, last_name varchar(60), first_name varchar(60), middle_name varchar(60), date_of_birth datetime, home_phone varchar(20), ssn varchar(11));
CREATE TABLE patient (enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, privacy_level int);
CREATE TABLE user_person_filter (enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, user_id int, incl_ind char(1), excl_ind char(1));
-- Appointment book
CREATE TABLE resources (resource_id uniqueidentifier PRIMARY KEY, practice_id char(4), description varchar(40), resource_type varchar(10), details varchar(255), phys_id uniqueidentifier, user_id int, daily_template_ind char(1), avail_holiday_ind char(1), interval int, delete_ind char(1));
CREATE TABLE events (event_id uniqueidentifier PRIMARY KEY, practice_id char(4), event varchar(40), event_short varchar(10), duration int, details varchar(255), suc_event_id uniqueidentifier, suppress_appt_reminder_ind char(1), def_class_id uniqueidentifier, require_linked_appt_ind char(1), print_og_ind char(1), delete_ind char(1), req_note_template_ind char(1), req_marketing_data char(1), color_code int, text_color int);
CREATE TABLE appointments (appt_id uniqueidentifier PRIMARY KEY, practice_id char(4), event_id uniqueidentifier, person_id uniqueidentifier, appt_date char(8), begintime char(4), endtime char(4), duration int, cancel_ind char(1), details varchar(255), description varchar(255), workflow_room varchar(32), workflow_status varchar(32), rendering_provider_id uniqueidentifier, location_id uniqueidentifier, appt_type char(1), delete_ind char(1));
CREATE TABLE appointment_members (appt_id uniqueidentifier, appt_date char(8), practice_id char(4), resource_id uniqueidentifier);
CREATE TABLE pat_apt_hist (pat_apt_hist_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, provider_id uniqueidentifier, appointment_date datetime, date_cancelled datetime, reason varchar(255), appt_subject varchar(40), room varchar(32), status varchar(32), delete_ind char(1));
-- Document types and their security
CREATE TABLE doc_type_mstr (doc_type_id uniqueidentifier PRIMARY KEY, description varchar(80));
CREATE TABLE security_dynamic (group_id int, doc_type_id uniqueidentifier, perm_value int);
-- Clinical tasks
CREATE TABLE user_todo_list (task_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), user_id int, task_priority int, task_due_date datetime, task_subj varchar(30), task_desc varchar(1000), task_assgn char(1), task_owner int, task_completed char(1), task_deleted char(1), read_flag char(1), rejected_ind char(1), pat_acct_id uniqueidentifier, pat_enc_id uniqueidentifier, pat_item_type char(1), pat_item_id varchar(40), pat_item_desc varchar(40), created_by int, modified_by int, create_timestamp datetime, modify_timestamp datetime);
CREATE TABLE todo_assign (task_id uniqueidentifier, assigned_to int, responce_flag char(1), responce_date datetime);
CREATE TABLE task_workgroup_mstr (workgroup_id int PRIMARY KEY, enterprise_id char(5), practice_id char(4), workgroup_name varchar(40), workgroup_desc varchar(255), workgroup_type int, delete_ind char(1));
CREATE TABLE task_workgroup_user_xref (workgroup_id int, user_id int);
CREATE TABLE group_assign (task_id uniqueidentifier, group_id int, response char(1), created_by int, modified_by int, create_timestamp datetime, modify_timestamp datetime);
CREATE TABLE user_response (task_id uniqueidentifier, user_id int, response char(1), created_by int, modified_by int, create_timestamp datetime, modify_timestamp datetime);
CREATE TABLE todo_categ_list (categ_id uniqueidentifier PRIMARY KEY, categ_name varchar(40), delete_ind char(1));
CREATE TABLE todo_categ_xref (categ_id uniqueidentifier, task_id uniqueidentifier);
CREATE TABLE todo_tabs (tab_id uniqueidentifier PRIMARY KEY, user_id int, tab_name varchar(40), tab_order int);
CREATE TABLE todo_tab_xref (tab_id uniqueidentifier, categ_id uniqueidentifier);
-- Medication master: medications, their dosage orders and dose limits, sig units, favourites
CREATE TABLE fdb_medication (ndc_id varchar(11) PRIMARY KEY, medid int, med_id_desc varchar(70), med_name_id int, med_name varchar(30), generic_med_id int, generic_name varchar(60), generic_indicator char(1), gcn_seqno int, hicl_seqno int, med_strength varchar(15), med_strength_uom varchar(15), med_dosage_form_id int, med_dosage_form_desc varchar(30), med_route_id int, med_route_desc varchar(30), med_ref_dea_cd char(1));
CREATE TABLE medication_class_type (class_type_id int PRIMARY KEY, description varchar(60));
CREATE TABLE dosage_order (poe_ostr_id int PRIMARY KEY, gcn_seqno int, default_ind char(1), sig_category varchar(30), sig_desc varchar(255), route_desc_cd int, admin_direction varchar(30), admin_direction_2 varchar(30), route varchar(30), dose_form_amt_low varchar(10), dose_form_amt_high varchar(10), dose_form_unit_low varchar(30), dose_form_unit_high varchar(30), dose_low float, dose_high float, dose_unit_low varchar(15), dose_unit_high varchar(15), frequency_low float, frequency_high float, interval_low float, interval_high float, interval_unit_low varchar(15), interval_unit_high varchar(15), duration_low float, duration_high float, duration_unit_low varchar(15), duration_unit_high varchar(15), additional_text_fdb varchar(255));
CREATE TABLE custom_dosage_order (dosage_order_id uniqueidentifier PRIMARY KEY, provider_id uniqueidentifier, gcn_seqno int, poe_ostr_id int, sig_category varchar(30), sig_desc varchar(255), route_desc_cd int, admin_direction varchar(30), admin_direction_2 varchar(30), route varchar(30), dose_form_amt_low varchar(10), dose_form_amt_high varchar(10), dose_form_unit_low varchar(30), dose_form_unit_high varchar(30), dose_low float, dose_high float, dose_unit_low varchar(15), dose_unit_high varchar(15), frequency_low float, frequency_high float, interval_low float, interval_high float, interval_unit_low varchar(15), interval_unit_high varchar(15), duration_low float, duration_high float, duration_unit_low varchar(15), duration_unit_high varchar(15), additional_text_fdb varchar(255), additional_text_custom varchar(255));
CREATE TABLE dosage_order_usage (provider_id uniqueidentifier, poe_ostr_id int, use_count int);
CREATE TABLE dosing_adult (gcn_seqno int, min_quantity float, max_quantity float, dose_units varchar(30));
CREATE TABLE dosing_geriatric (gcn_seqno int, min_quantity float, max_quantity float, dose_units varchar(30));
CREATE TABLE dosing_pediatric (gcn_seqno int, min_age int, max_age int, min_quantity float, max_quantity float, dose_units varchar(30), min_units float, max_units float, drug_form varchar(30), nte_quantity float, nte_dose_units varchar(30), nte_units float, nte_units_form varchar(30));
CREATE TABLE sig_unit (unit_desc varchar(30) PRIMARY KEY);
CREATE TABLE favorite_order_group (order_group_id uniqueidentifier PRIMARY KEY, provider_id uniqueidentifier, private_group_ind char(1), group_name varchar(40), seq_num int, default_ind char(1));
CREATE TABLE provider_order (provider_order_id uniqueidentifier PRIMARY KEY, order_group_id uniqueidentifier, ndc_id varchar(11), sig_desc varchar(255));
