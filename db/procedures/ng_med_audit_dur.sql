-- ng_med_audit_dur: records one drug-utilisation review event (an alert overridden or a prescription
-- cancelled) in dur_audit under the audit id; every event has its own uniq_id. Answers result code 0
-- with an empty message.
INSERT INTO dur_audit (audit_id, uniq_id, created_by, modified_by, event_type_id, event_data, event_text, dur_source, dur_action, causative_agent, override_text, create_timestamp_tz, modify_timestamp_tz)
VALUES (@uniq_audit_id, @uniq_event_id, @created_by, @created_by, @event_type_id, @event_data, @event_text, @dur_source, @dur_action, @causative_agent, @override_text, @create_timestamp_tz, @modify_timestamp_tz);
SELECT 0 AS po_result_code, '' AS po_result_message;
