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
CREATE TABLE configuration_options (app_name varchar(30), key_name varchar(64), option_value varchar(255), instance_name varchar(30));
CREATE TABLE version (product_id varchar(10), version varchar(20), delete_ind char(1), create_timestamp datetime);
CREATE TABLE license_mstr (product_id varchar(10), license_key varchar(255));
-- Audit trail and significant events
CREATE TABLE audit_events (audit_id INTEGER PRIMARY KEY, session_id varchar(36), category varchar(30), event_name varchar(60), details text, create_timestamp datetime);
CREATE TABLE sig_events (event_id INTEGER PRIMARY KEY, session_id varchar(36), category varchar(30), event_name varchar(60), details text, create_timestamp datetime);
CREATE TABLE practice_preferences (practice_id char(4), item_name varchar(64), item_value varchar(255));
CREATE TABLE practice_defaults (practice_id char(4), item_name varchar(64), item_value varchar(255));
-- Diagnosis master
CREATE TABLE diagnosis_code_mstr (code_lib_id uniqueidentifier, diagnosis_code_id varchar(20), icd9cm_code_id varchar(20), description varchar(255), user_description varchar(255), delete_ind char(1));
CREATE TABLE icd9cm_code_mstr (icd9cm_code_id varchar(20) PRIMARY KEY, risk_adjust_code_ind char(1), delete_ind char(1), description varchar(255), icd9cm_code_type char(1));
-- Persons and patients
CREATE TABLE person (person_id uniqueidentifier PRIMARY KEY, last_name varchar(60), first_name varchar(60), middle_name varchar(60), date_of_birth datetime, home_phone varchar(20), ssn varchar(11));
CREATE TABLE patient (enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, privacy_level int, first_office_enc_date char(8), last_office_enc_date char(8), next_office_enc_date char(8), pharmacy_code_1_id uniqueidentifier, pharmacy_code_2_id uniqueidentifier, default_location_id uniqueidentifier, suppress_billing_ind char(1), preferred_provider_id uniqueidentifier, financial_class uniqueidentifier, site_id char(3), med_rec_nbr varchar(12), guar_id uniqueidentifier, guar_type char(1), contact_person_id uniqueidentifier, user_defined1 varchar(75), user_defined2 varchar(75), user_defined3 varchar(75), user_defined4 varchar(75), user_defined5 varchar(75), user_defined6 varchar(75), user_defined7 varchar(75), user_defined8 varchar(75), print_stmt_ind char(1), last_letter_date char(8), rendering_prov_id uniqueidentifier, co_managed_ind char(1), co_managed_prov_id uniqueidentifier, mrkt_plan_id uniqueidentifier, mrkt_source_id uniqueidentifier, mrkt_source_type char(1), mrkt_comments varchar(255), referring_prov_id uniqueidentifier, last_print_statement_date char(8), privacy_notice_code_id uniqueidentifier, privacy_notice_issued char(8), privacy_notice_received char(8), nxmd_enrollment char(1), privacy_notice_notes varchar(255), head_of_household_id uniqueidentifier, outsource_exempt_ind char(1), mrkt_details varchar(255), created_by int, create_timestamp datetime, modified_by int, modify_timestamp datetime, create_timestamp_tz int, modify_timestamp_tz int);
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
CREATE TABLE fdb_medication (ndc_id varchar(11) PRIMARY KEY, medid int, med_id_desc varchar(70), med_name_id int, med_name varchar(30), generic_med_id int, generic_name varchar(60), generic_indicator char(1), gcn_seqno int, hicl_seqno int, med_strength varchar(15), med_strength_uom varchar(15), med_dosage_form_id int, med_dosage_form_desc varchar(30), med_route_id int, med_route_desc varchar(30), med_ref_dea_cd char(1), brand_name varchar(30));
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
-- Time zone references (stored beside timestamps) and master lists
CREATE TABLE timezone_reference (reference_id int PRIMARY KEY, zone_name varchar(64));
CREATE TABLE mstr_lists (mstr_list_item_id uniqueidentifier PRIMARY KEY, mstr_list_type varchar(30), mstr_list_item_desc varchar(80));
-- Clinical chart: encounters and the chart sections
CREATE TABLE patient_encounter (enc_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_timestamp datetime, enc_timestamp_tz int, case_id varchar(20), casemgt_case_id uniqueidentifier, enc_nbr numeric(12), enc_status char(1), billable_ind char(1), billable_timestamp datetime, clinical_ind char(1), optical_ind char(1), locked_ind char(1), cob1_payer_id uniqueidentifier, facility_location_id uniqueidentifier, location_id uniqueidentifier, rendering_provider_id uniqueidentifier, guar_id uniqueidentifier, guar_type char(1), remarks varchar(255), site_id char(3), source_product_id varchar(20), created_by int, create_timestamp datetime, modified_by int, modify_timestamp datetime);
CREATE TABLE patient_case (casemgt_case_id uniqueidentifier PRIMARY KEY);
CREATE TABLE patient_email (email_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, email_desc varchar(80), email_file varchar(255), location varchar(255), sub_location varchar(255));
CREATE TABLE patient_reports (report_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, report_desc varchar(80));
CREATE TABLE Equip_Report_Types (equip_report_num int PRIMARY KEY, equip_report_description varchar(80));
CREATE TABLE Patient_Equip_Rpt (uniq_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, equip_report_num int, create_timestamp datetime, test_status varchar(20), delete_ind char(1));
CREATE TABLE templates (template_id uniqueidentifier PRIMARY KEY, template_name varchar(64), template_display_name varchar(80), template_type varchar(30), perm_pos int, source_template varchar(64));
CREATE TABLE template_audit (enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, group_enc_id uniqueidentifier, template_id uniqueidentifier, template_type varchar(30));
-- Template tables: patient details, female history and vital signs (the table universal preference VitalsTableName names)
CREATE TABLE patient_ (enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, created_by int, create_timestamp datetime, modified_by int, modify_timestamp datetime, emer_relation varchar(20), emer_last varchar(60), emer_first varchar(60), emer_mi varchar(1), emer_addr1 varchar(55), emer_addr2 varchar(55), emer_city varchar(35), emer_state varchar(3), emer_zip varchar(10), emer_phone varchar(20), emer_altphone varchar(20), emer_altdesc varchar(20), blood_type varchar(10), NoAllergies varchar(1), NoActiveMeds varchar(1));
CREATE TABLE Histories_ (enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, created_by int, create_timestamp datetime, modified_by int, modify_timestamp datetime, create_timestamp_tz int, modify_timestamp_tz int, pregnantNow varchar(10), gravida int, living int, paraLive int, paraTerm int, paraPreTerm int, paraAbortion int, post_menop int);
CREATE TABLE vital_signs_ (seq_no uniqueidentifier PRIMARY KEY, enc_id uniqueidentifier, person_id uniqueidentifier, create_timestamp datetime, height_in float, weight_lb float, BMI_calc float, head_circ_in float, gestational_age varchar(10), bp_systolic int, bp_diastolic int, pulse_rate int, temp_deg_C float, temp_deg_F float);
-- Orders and results
CREATE TABLE lab_nor (order_num uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, ufo_num varchar(20), delete_ind char(1), generated_by varchar(20), order_type varchar(10), test_location uniqueidentifier, ordering_provider uniqueidentifier, enc_timestamp datetime, sign_off_date datetime, sign_off_person int, test_status varchar(20), ngn_status varchar(20), test_desc varchar(80), lab_id int, ng_order_ind char(1), create_timestamp datetime, modify_timestamp datetime, sign_off_date_tz int, create_timestamp_tz int, modify_timestamp_tz int, created_by int, modified_by int, signoff_comments_ind char(1), documents_ind char(1), enc_timestamp_tz int, intrf_msg varchar(255));
CREATE TABLE lab_results_obr_p (unique_obr_num uniqueidentifier PRIMARY KEY, ngn_order_num uniqueidentifier, obs_batt_id varchar(20), test_desc varchar(80), ng_test_desc varchar(80), coll_date_time datetime, coll_date_time_tz int, create_timestamp datetime, create_timestamp_tz int, date_time_reported datetime, date_time_reported_tz int, obr_comment varchar(255), order_result_stat varchar(2), spec_src_code1 varchar(20), spec_src_code1_txt varchar(80), confidential_ind char(1), delete_ind char(1));
CREATE TABLE lab_results_obx (unique_obr_num uniqueidentifier, obs_id varchar(20), result_desc varchar(80), clinical_name varchar(80), observ_value varchar(255), abnorm_flags varchar(10), units varchar(20), ref_range varchar(40), obx_seq_num int, result_seq_num int, obs_date_time datetime, obs_date_time_tz int, create_timestamp datetime, comment_ind char(1), result_comment varchar(255), observ_result_stat varchar(2), prod_id_code1 varchar(20), prod_id_code1_txt varchar(80), prod_id_code1_typ varchar(10), loinc_code varchar(20), delete_ind char(1));
-- Allergies and problem list
CREATE TABLE allergy_mstr (allergy_id varchar(20), allergy_type_id int, description varchar(80));
CREATE TABLE allergy_rxns_mstr (id int PRIMARY KEY, description varchar(80), note varchar(255), delete_ind char(1));
CREATE TABLE code_tables (code_type varchar(30), code varchar(10), description varchar(80), delete_ind char(1));
CREATE TABLE patient_allergy (uniq_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, allergy_id varchar(20), allergy_type varchar(10), allergy_type_id int, date_onset char(8), date_resolved char(8), allergy_comment varchar(255), location_id uniqueidentifier, provider_id uniqueidentifier, rxn_desc varchar(255), source_product_id varchar(20), created_by varchar(20), create_timestamp datetime, create_timestamp_tz int, modified_by varchar(20), modify_timestamp datetime, modify_timestamp_tz int, severity_code varchar(10), intolerance_ind varchar(1), causative_agent varchar(80), audit_id uniqueidentifier, row_timestamp datetime);
CREATE TABLE dur_audit (audit_id uniqueidentifier, uniq_id uniqueidentifier PRIMARY KEY, created_by int, modified_by int, event_type_id int, event_data varchar(36), event_text varchar(255), dur_source int, dur_action int, causative_agent varchar(80), override_text varchar(255), create_timestamp datetime DEFAULT CURRENT_TIMESTAMP, create_timestamp_tz int, modify_timestamp_tz int);
CREATE TABLE diagnosis_status_mstr (status_id uniqueidentifier PRIMARY KEY, description varchar(80), note varchar(255), delete_ind char(1));
CREATE TABLE diagnosis_severity_mstr (severity_id uniqueidentifier PRIMARY KEY, description varchar(80), note varchar(255), delete_ind char(1));
CREATE TABLE patient_diagnosis (uniq_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, diagnosis_code_id varchar(20), icd9cm_code_id varchar(20), diagnosis_code_lib_id uniqueidentifier, description varchar(255), date_onset_sympt char(8), date_diagnosed char(8), date_resolved char(8), location_id uniqueidentifier, provider_id uniqueidentifier, note varchar(255), status_id uniqueidentifier, severity_id uniqueidentifier, dx_priority int, encounter_dx_priority int, source_product_id varchar(20), created_by int, create_timestamp datetime, modified_by int, modify_timestamp datetime, create_timestamp_tz int, modify_timestamp_tz int, row_timestamp datetime);
-- Medication list
CREATE TABLE patient_medication (person_id uniqueidentifier, ndc_id varchar(11), gcn_seqno int, date_stopped char(8), selected_generic_ind char(1));
-- Drug-utilisation review: the drug knowledge base (ingredients and their lists, allergy groups, interactions and their monographs, drug-condition contraindications, age precautions) and the providers' override reasons
CREATE TABLE hictbl (hic_seqn int PRIMARY KEY, hic_root int, hic_desc varchar(60));
CREATE TABLE hiclseqnohic (hicl_seqno int, hic_seqn int);
CREATE TABLE dammstr (hic_seqn int, dam_agcsp int, dam_agccs int);
CREATE TABLE damagcdesc (dam_agcsp int PRIMARY KEY, dam_agcspd varchar(60));
CREATE TABLE damacsdesc (dam_agccs int PRIMARY KEY, dam_agccsd varchar(60));
CREATE TABLE rdamapm0 (dam_concept_id int);
CREATE TABLE rmedmhl0 (med_concept_id int, med_concept_id_typ int);
CREATE TABLE fdb_allergy_type_mstr (legacy_type_id int, allergy_type_id int);
CREATE TABLE drug_inter_master (di_code int PRIMARY KEY, di_desc varchar(60), sig_lvl int, mono_id int, clinical_effect varchar(3));
CREATE TABLE drug_inter_codes (di_code int, gcn_seqno int);
CREATE TABLE drug_inter_mono (mono_id int, mono_section char(1), mono_line int, mono_desc varchar(255));
CREATE TABLE rfmldx0 (dxid int PRIMARY KEY, dxid_desc56 varchar(56));
CREATE TABLE rfmlisr0 (search_icd9m varchar(20), related_dxid int, fml_clin_code char(2), fml_nav_code int);
CREATE TABLE rddcmma1 (ddxcn int, dxid int, ddxcn_sl int);
CREATE TABLE rddcmg0 (ddxcn int, gcn_seqno int);
CREATE TABLE rgerima0 (geri_code int PRIMARY KEY, geri_desc varchar(60), geri_sl int, geri_rnl char(1), geri_hep char(1), geri_card char(1), geri_pulm char(1), geri_neur char(1), geri_end char(1), geri_cmnt varchar(255));
CREATE TABLE rgerigc0 (gcn_seqno int, geri_code int);
CREATE TABLE rpedima0 (pedi_code int PRIMARY KEY, pedi_desc varchar(60), pedi_sl int, pedi_minag int, pedi_maxag int, pedi_prctn varchar(255));
CREATE TABLE rpedigc0 (gcn_seqno int, pedi_code int);
CREATE TABLE dur_audit_override_xref (provider_id uniqueidentifier, sort_order int, comments varchar(255), in_use_ind char(1));
CREATE TABLE pharmacy_mstr (pharmacy_id uniqueidentifier PRIMARY KEY, name varchar(80), address_line_1 varchar(55), address_line_2 varchar(55), city varchar(35), state char(2), zip varchar(10), phone varchar(20), alt_phone varchar(20), alt_phone_desc varchar(35), fax varchar(20));
CREATE TABLE local_site_info (site_id char(3));
CREATE TABLE active_modules (person_id uniqueidentifier, session_id varchar(40), source_application varchar(20), create_timestamp datetime);
CREATE TABLE patient_medication (uniq_id uniqueidentifier PRIMARY KEY, enterprise_id char(5), practice_id char(4), person_id uniqueidentifier, enc_id uniqueidentifier, provider_id uniqueidentifier, location_id uniqueidentifier, medication_name varchar(80), brand_name varchar(80), generic_name varchar(80), generic_ind char(1), generic_allowed_ind char(1), selected_generic_ind char(1), medid int, gcn_seqno int, hicl_seqno int, ndc_id varchar(11), poe_ostr_id int, custom_dosage_order_id uniqueidentifier, sig_desc varchar(255), rx_special_instruction varchar(255), rx_quantity varchar(20), rx_refills varchar(10), org_refills varchar(10), refills_left varchar(10), diagnosis_code varchar(20), start_date datetime, date_stopped datetime, expiration_date datetime, dispense_as_written_ind char(1), prescribed_elsewhere_ind char(1), sample_ind char(1), prn_ind char(1), prior_auth_ind char(1), prior_auth_date datetime, last_audit_type varchar(20), renew_parent_id uniqueidentifier, source_product_id varchar(20), created_by varchar(20), create_timestamp datetime, modified_by varchar(20), modify_timestamp datetime);
CREATE TABLE patient_rx_notes (note_id uniqueidentifier PRIMARY KEY, medication_id uniqueidentifier, note_type int, note varchar(255), created_by int, create_timestamp datetime);
CREATE TABLE erx_refill_request (request_id uniqueidentifier PRIMARY KEY, person_id uniqueidentifier, provider_id uniqueidentifier, status char(1));
