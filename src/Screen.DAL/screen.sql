CREATE TABLE t_screen_parameter (vch_parameter NVARCHAR(50), vch_value NVARCHAR(200), vch_explain NVARCHAR(200));
CREATE TABLE t_screen_info (ScreenNo NVARCHAR(20) PRIMARY KEY, ScreenName NVARCHAR(50), BranchNo NVARCHAR(20), Type INT,
  TemplateType INT, CreateTime DATETIME, LastOperate DATETIME, State INT, Url NVARCHAR(500));
CREATE TABLE t_screen_advertising_info (FlowId INT IDENTITY(1,1) PRIMARY KEY, ScreenNo NVARCHAR(20), BranchNo NVARCHAR(20),
  FilePath NVARCHAR(500));
CREATE TABLE t_screen_dish_out (ch_dishno NVARCHAR(20), vch_spec NVARCHAR(50), PRIMARY KEY (ch_dishno, vch_spec));
GO
CREATE VIEW v_screen_sales AS SELECT s.*, d.vch_dishname, t.ch_typeno, t.vch_typename, b.vch_branchname, b.vch_area FROM cybr_sales s
  JOIN cybr_dish d ON d.ch_dishno = s.ch_dishno AND d.vch_spec = s.vch_spec JOIN cybr_dish_type t ON t.ch_typeno = d.ch_typeno
  JOIN cybr_branch b ON b.ch_branchno = s.ch_branchno
GO
CREATE PROCEDURE sp_screen_branch_info AS
SELECT * FROM cybr_branch ORDER BY ch_branchno
GO
CREATE PROCEDURE sp_screen_login @operid NVARCHAR(20), @password NVARCHAR(50) AS
SELECT vch_operid, vch_operator FROM cybr_operator WHERE vch_operid = @operid AND vch_password = @password
GO
CREATE PROCEDURE sp_screen_register AS
SELECT vch_value FROM cybr_sys_parameter WHERE vch_parameter = 'screen_register'
GO
CREATE PROCEDURE sp_screen_Distributed AS
SELECT vch_value AS vlaue FROM cybr_sys_parameter WHERE vch_parameter = 'distributed'
GO
CREATE PROCEDURE sp_screen_headquarters_name AS
SELECT vch_value AS vch_name FROM cybr_sys_parameter WHERE vch_parameter = 'headquarters_name'
GO
CREATE PROCEDURE sp_screen_branch_name @branchno NVARCHAR(20) AS
SELECT vch_branchname FROM cybr_branch WHERE ch_branchno = @branchno
GO
CREATE PROCEDURE sp_screen_info @SearchKey NVARCHAR(50) = NULL, @ScreenNo NVARCHAR(20) = NULL AS
SELECT s.*, b.vch_branchname FROM t_screen_info s LEFT JOIN cybr_branch b ON b.ch_branchno = s.BranchNo
WHERE s.ScreenName LIKE CONCAT('%', @SearchKey, '%') AND (@ScreenNo IS NULL OR s.ScreenNo = @ScreenNo) ORDER BY s.ScreenNo
GO
CREATE PROCEDURE sp_screen_branch_advertising @branchno NVARCHAR(20) AS
SELECT * FROM t_screen_advertising_info WHERE BranchNo = @branchno ORDER BY FlowId
GO
CREATE PROCEDURE sp_screen_dish_series AS
SELECT * FROM cybr_dish_series ORDER BY ch_seriesno
GO
CREATE PROCEDURE sp_screen_dish_type @seriesno NVARCHAR(20) AS
SELECT * FROM cybr_dish_type WHERE ch_seriesno = @seriesno ORDER BY ch_typeno
GO
CREATE PROCEDURE sp_screen_dish @type INT, @seriesNo NVARCHAR(20) = '', @typeNo NVARCHAR(20) = '', @pageIndex INT = 1,
  @pageSize INT = 10 AS
SELECT ch_dishno, vch_spec, vch_dishname, num_price FROM (SELECT *, ROW_NUMBER() OVER (ORDER BY ch_dishno, vch_spec) AS num_row
  FROM cybr_dish WHERE COALESCE(@seriesNo, '') IN ('', ch_seriesno) AND COALESCE(@typeNo, '') IN ('', ch_typeno)) d
WHERE @type = 0 AND num_row > (@pageIndex - 1) * @pageSize AND num_row <= @pageIndex * @pageSize
UNION ALL
SELECT o.ch_dishno, o.vch_spec, d.vch_dishname, d.num_price FROM t_screen_dish_out o
  LEFT JOIN cybr_dish d ON d.ch_dishno = o.ch_dishno AND d.vch_spec = o.vch_spec WHERE @type = 1
ORDER BY ch_dishno, vch_spec
GO
CREATE PROCEDURE sp_screen_branch_dish_special @branchno NVARCHAR(20), @topcount INT AS
SELECT TOP (@topcount) d.* FROM t_screen_dish_out o JOIN cybr_dish d ON d.ch_dishno = o.ch_dishno AND d.vch_spec = o.vch_spec
ORDER BY d.ch_dishno
GO
CREATE PROCEDURE sp_screen_branch_dish_sales @branchno NVARCHAR(20), @topcount INT, @sortby INT AS
SELECT TOP (@topcount) vch_dishname, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales
WHERE ch_branchno = @branchno GROUP BY ch_dishno, vch_spec, vch_dishname
ORDER BY CASE WHEN @sortby = 1 THEN SUM(num_amount) ELSE SUM(num_num) END DESC
GO
CREATE PROCEDURE sp_screen_branch_dish_special_sales @branchno NVARCHAR(20), @topcount INT AS
SELECT TOP (@topcount) vch_dishname, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales s
  JOIN t_screen_dish_out o ON o.ch_dishno = s.ch_dishno AND o.vch_spec = s.vch_spec
WHERE ch_branchno = @branchno GROUP BY s.ch_dishno, s.vch_spec, vch_dishname ORDER BY SUM(num_amount) DESC
GO
CREATE PROCEDURE sp_screen_branch_type_sales @branchno NVARCHAR(20), @topcount INT AS
SELECT TOP (@topcount) vch_typename, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales
WHERE ch_branchno = @branchno GROUP BY ch_typeno, vch_typename ORDER BY SUM(num_amount) DESC
GO
CREATE PROCEDURE sp_screen_branch_recharge @branchno NVARCHAR(20), @topcount INT AS
SELECT TOP (@topcount) vch_member_type, SUM(num_amount) AS num_amount FROM cybr_recharge WHERE ch_branchno = @branchno
GROUP BY vch_member_type ORDER BY SUM(num_amount) DESC
GO
CREATE PROCEDURE sp_screen_branch_trend_sales @branchno NVARCHAR(20) AS
SELECT dt_date, SUM(num_amount) AS num_amount FROM cybr_sales WHERE ch_branchno = @branchno GROUP BY dt_date ORDER BY dt_date
GO
CREATE PROCEDURE sp_screen_branch_statistics @branchno NVARCHAR(20) AS
SELECT COUNT(*) AS num_count, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM cybr_sales WHERE ch_branchno = @branchno
GO
CREATE PROCEDURE sp_screen_headquarters_dish_sales @topcount INT AS
SELECT TOP (@topcount) vch_dishname, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales
GROUP BY ch_dishno, vch_spec, vch_dishname ORDER BY SUM(num_num) DESC
GO
CREATE PROCEDURE sp_screen_headquarters_branch_sales @topcount INT, @type INT AS
SELECT TOP (@topcount) vch_branchname, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales
GROUP BY ch_branchno, vch_branchname ORDER BY CASE WHEN @type = 1 THEN SUM(num_amount) ELSE SUM(num_num) END DESC
GO
CREATE PROCEDURE sp_screen_headquarters_type_sales @topcount INT AS
SELECT TOP (@topcount) vch_typename, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales
GROUP BY ch_typeno, vch_typename ORDER BY SUM(num_amount) DESC
GO
CREATE PROCEDURE sp_screen_headquarters_area_sales @topcount INT AS
SELECT TOP (@topcount) vch_area, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM v_screen_sales
GROUP BY vch_area ORDER BY SUM(num_amount) DESC
GO
CREATE PROCEDURE sp_screen_headquarters_recharge @topcount INT AS
SELECT TOP (@topcount) vch_member_type, SUM(num_amount) AS num_amount FROM cybr_recharge
GROUP BY vch_member_type ORDER BY SUM(num_amount) DESC
GO
CREATE PROCEDURE sp_screen_headquarters_trend_sales AS
SELECT dt_date, SUM(num_amount) AS num_amount FROM cybr_sales GROUP BY dt_date ORDER BY dt_date
GO
CREATE PROCEDURE sp_screen_headquarters_statistics AS
SELECT (SELECT COUNT(*) FROM cybr_branch) AS num_branch, SUM(num_num) AS num_num, SUM(num_amount) AS num_amount FROM cybr_sales
GO
