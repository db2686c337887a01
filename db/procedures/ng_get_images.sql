-- ng_get_images: the view categories of a person's scanned (ICS) documents in the enterprise and of
-- their EHR images in the practice; one row for each document or image and category, document_id
-- holding the document's or the image's id. Parameters: @pi_station, @pi_user_id,
-- @pi_enterprise_id, @pi_practice_id, @pi_person_id.
SELECT d.document_id AS document_id, vcm.cat_desc AS cat_desc
FROM document d
INNER JOIN index_value iv ON d.document_id = iv.document_id
LEFT JOIN view_history vh ON vh.person_id = iv.person_id AND vh.object_id = d.document_id AND vh.object_type = 'I'
LEFT JOIN view_categories_mstr vcm ON vh.cat_id = vcm.cat_id
WHERE iv.person_id = @pi_person_id AND d.delete_ind = 'N' AND d.enterprise_id = @pi_enterprise_id
UNION ALL
SELECT i.image_id AS document_id, vcm.cat_desc AS cat_desc
FROM patient_images i
LEFT JOIN view_history vh ON i.enc_id = vh.enc_id AND i.orig_image_file = vh.object_id AND vh.object_type = 'I'
LEFT JOIN view_categories_mstr vcm ON vh.cat_id = vcm.cat_id
WHERE i.person_id = @pi_person_id AND i.enterprise_id = @pi_enterprise_id AND i.practice_id = @pi_practice_id
