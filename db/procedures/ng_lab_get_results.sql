-- ng_lab_get_results: the lab panels and results of a person's orders in the enterprise, of one
-- practice or, when @pi_practice_id is empty, of all; deleted panels and results left out. The
-- columns are those of the results of one order (PatientResultDataAccess), with the order's
-- encounter.
SELECT r.obs_batt_id, r.test_desc, x.obs_id,
       x.result_desc, x.observ_value, x.abnorm_flags, r.coll_date_time, l.create_timestamp AS orderTime,
       x.units, x.ref_range, x.obx_seq_num, r.unique_obr_num, x.obs_date_time, l.enc_id,
       x.create_timestamp AS resultTime, x.result_seq_num, x.comment_ind, r.ngn_order_num,
       x.result_comment AS comments, r.create_timestamp AS panelTime, r.obr_comment,
       r.order_result_stat AS panelStatus, x.observ_result_stat, r.ng_test_desc, x.clinical_name,
       x.prod_id_code1, x.prod_id_code1_txt, x.prod_id_code1_typ, r.spec_src_code1, r.spec_src_code1_txt,
       r.coll_date_time_tz, l.create_timestamp_tz AS order_create_timestamp_tz, r.date_time_reported,
       r.date_time_reported_tz, r.create_timestamp_tz AS panel_create_timestamp_tz, x.obs_date_time_tz,
       x.loinc_code
  FROM lab_nor l, lab_results_obr_p r
  LEFT JOIN lab_results_obx x ON (r.unique_obr_num = x.unique_obr_num AND (x.delete_ind != 'Y' OR x.delete_ind IS NULL))
 WHERE l.person_id = @pi_person_id
   AND l.enterprise_id = @pi_enterprise_id
   AND (@pi_practice_id = '' OR l.practice_id = @pi_practice_id)
   AND l.order_num = r.ngn_order_num
   AND (r.delete_ind != 'Y' OR r.delete_ind IS NULL)
 ORDER BY r.create_timestamp DESC, r.unique_obr_num, x.result_seq_num, x.result_desc
