CREATE TABLE Region (
    RegionID int NOT NULL PRIMARY KEY,
    RegionDescription nchar(50) NOT NULL
);
INSERT INTO Region (RegionID, RegionDescription) VALUES (1, 'Eastern');
INSERT INTO Region (RegionID, RegionDescription) VALUES (2, 'Western');
INSERT INTO Region (RegionID, RegionDescription) VALUES (3, 'Northern');
INSERT INTO Region (RegionID, RegionDescription) VALUES (4, 'Southern');
