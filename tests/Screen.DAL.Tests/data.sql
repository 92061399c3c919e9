INSERT INTO cybr_sys_parameter VALUES ('headquarters_name', 'Jalvino'), ('distributed', '0');
INSERT INTO cybr_branch VALUES ('B01', 'East', 'North'), ('B02', 'West', 'South');
INSERT INTO cybr_operator VALUES ('admin', 'Admin', '123');
INSERT INTO cybr_dish_series VALUES ('S1', 'Hot'), ('S2', 'Cold');
INSERT INTO cybr_dish_type VALUES ('T1', 'S1', 'Staple'), ('T2', 'S2', 'Starter');
INSERT INTO cybr_dish VALUES ('D1', '', 'Noodles', 'S1', 'T1', 10), ('D2', '', 'Dumplings', 'S1', 'T1', 20),
  ('D3', '', 'Salad', 'S2', 'T2', 30);
INSERT INTO cybr_sales VALUES ('B01', 'D1', '', 5, 50, '2026-12-01'), ('B01', 'D2', '', 3, 60, '2026-12-02'),
  ('B01', 'D3', '', 1, 30, '2026-12-02'), ('B02', 'D3', '', 4, 160, '2026-12-01'), ('B02', 'D1', '', 1, 10, '2026-12-02');
INSERT INTO cybr_recharge VALUES ('B01', 'Gold', 100, '2026-12-01'), ('B01', 'Silver', 50, '2026-12-01'),
  ('B01', 'Gold', 20, '2026-12-02'), ('B02', 'Silver', 200, '2026-12-02');
