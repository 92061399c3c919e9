-- A stand-in for the POS system's tables that the screens read, with no rows: not part of the product.
CREATE TABLE cybr_sys_parameter (vch_parameter NVARCHAR(50), vch_value NVARCHAR(200));
CREATE TABLE cybr_branch (ch_branchno NVARCHAR(20), vch_branchname NVARCHAR(50), vch_area NVARCHAR(50));
CREATE TABLE cybr_operator (vch_operid NVARCHAR(20), vch_operator NVARCHAR(50), vch_password NVARCHAR(50));
CREATE TABLE cybr_dish_series (ch_seriesno NVARCHAR(20), vch_seriesname NVARCHAR(50));
CREATE TABLE cybr_dish_type (ch_typeno NVARCHAR(20), ch_seriesno NVARCHAR(20), vch_typename NVARCHAR(50));
CREATE TABLE cybr_dish (ch_dishno NVARCHAR(20), vch_spec NVARCHAR(50), vch_dishname NVARCHAR(50), ch_seriesno NVARCHAR(20),
  ch_typeno NVARCHAR(20), num_price DECIMAL(10, 2));
CREATE TABLE cybr_sales (ch_branchno NVARCHAR(20), ch_dishno NVARCHAR(20), vch_spec NVARCHAR(50), num_num DECIMAL(10, 2),
  num_amount DECIMAL(10, 2), dt_date DATE);
CREATE TABLE cybr_recharge (ch_branchno NVARCHAR(20), vch_member_type NVARCHAR(50), num_amount DECIMAL(10, 2), dt_date DATE);
