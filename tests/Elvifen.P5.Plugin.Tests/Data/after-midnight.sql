-- A year file whose last session begins after midnight: 2026-06-16T00:10, 5 h 30 min.
CREATE TABLE therapy(program INTEGER, begin TEXT, duration INTEGER, hft INTEGER);
INSERT INTO therapy VALUES
  (1, '2026-06-14T22:00:00', 28800, 0),
  (1, '2026-06-16T00:10:00', 19800, 0);
