-- A year file of a P5 device: sessions of two programs over several days, with events, alarms and parameter sets.
CREATE TABLE therapy(program INTEGER, begin TEXT, duration INTEGER, hft INTEGER);
CREATE TABLE statistic(day TEXT, program INTEGER, id INTEGER, value REAL, hft INTEGER);
CREATE TABLE events(id INTEGER, type TEXT, state TEXT, time TEXT);
CREATE TABLE alarms(id INTEGER, type TEXT, begin TEXT, end TEXT);
CREATE TABLE config(time TEXT, json TEXT);
INSERT INTO therapy VALUES
  (1, '2026-03-01T00:30:00', 21600, 0),
  (1, '2026-03-01T22:00:00', 28800, 0),
  (2, '2026-03-02T14:00:00', 3600, 1),
  (1, '2026-03-03T01:00:00', 18000, 0),
  (1, '2026-03-03T22:30:00', 25200, 0),
  (2, '2026-03-05T21:00:00', 7200, 1),
  (1, '2026-03-05T23:00:00', 21600, 0);
-- 504 DurationUsage (minutes), 1 AHI
INSERT INTO statistic VALUES
  ('2026-03-01', 1, 504, 840, 0),
  ('2026-03-02', 2, 504, 60, 1),
  ('2026-03-03', 1, 504, 720, 0),
  ('2026-03-05', 2, 504, 120, 1),
  ('2026-03-05', 1, 504, 360, 0),
  ('2026-03-01', 1, 1, 4.5, 0),
  ('2026-03-02', 2, 1, 1.0, 1),
  ('2026-03-03', 1, 1, 2.5, 0),
  ('2026-03-05', 1, 1, 6.0, 0);
INSERT INTO events VALUES
  (1, 'Apnea', 'start', '2026-03-01T01:00:00'),
  (1, 'Apnea', 'end', '2026-03-01T01:00:20'),
  (2, 'Hypopnea', 'start', '2026-03-01T02:00:00'),
  (2, 'Hypopnea', 'end', '2026-03-01T02:00:30'),
  (3, 'Apnea', 'start', '2026-03-01T05:59:50'),
  (3, 'Apnea', 'end', '2026-03-01T06:00:15'),
  (4, 'Apnea', 'start', '2026-03-03T02:00:00'),
  (4, 'Apnea', 'end', '2026-03-03T02:00:15');
INSERT INTO alarms VALUES
  (1, 'PressureHigh', '2026-03-01T03:00:00', '2026-03-01T03:00:40'),
  (2, 'Leakage', '2026-03-03T04:00:00', '2026-03-03T04:05:00');
INSERT INTO config VALUES
  ('2026-03-01T00:00:00', '{"ipap":18.0,"epap":5.0}'),
  ('2026-03-04T12:00:00', '{"ipap":20.5,"epap":6.0}');
