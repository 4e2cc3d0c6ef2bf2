-- Demo rows for trying the program by hand, loaded by stubs/setup.sh start in place of whatever
-- the tables hold when company E1 has no PERSONAL row: companies E1 and E2, a route today with
-- points outside 08:00-18:00, marks of two types (one with a small JPEG photo behind two junk
-- bytes), sign-in history and one APP_CONFIG row.
TRUNCATE dbo.USUARIO, PERSONAL, UBICACION, HORABIO, BIOAPPHIST, APP_CONFIG RESTART IDENTITY;

INSERT INTO dbo.USUARIO (UsrId, UsrNom) VALUES (1, 'Ana Gómez'), (2, 'Bruno Díaz'), (3, 'Carla Ruiz');

INSERT INTO PERSONAL (PersId, PersEmp, PersNom) VALUES
    (101, 'E1', 'Diego Fernández'), (102, 'E1', 'Elena Torres'), (201, 'E2', 'Fabián López');

INSERT INTO UBICACION (UbiUsr, UbiEmp, UbiFec, UbiHora, UbiLat, UbiLon, bateria, UbiOriApp) VALUES
    (1, 'E1', CURRENT_DATE - 1, '17:40', '-34.6090', '-58.3920', 64, NULL),
    (1, 'E1', CURRENT_DATE, '07:15', '-34.6037', '-58.3816', 98, 1),
    (1, 'E1', CURRENT_DATE, '09:30', '-34.6050', '-58.3850', 91, 1),
    (1, 'E1', CURRENT_DATE, '12:05', '-34.6081', '-58.3702', 80, NULL),
    (1, 'E1', CURRENT_DATE, '16:45', '-34.6132', '-58.3772', 71, 1),
    (1, 'E1', CURRENT_DATE, '19:30', '-34.6158', '-58.3733', 60, 1),
    (2, 'E1', CURRENT_DATE, '10:00', '-34.5875', '-58.3974', 55, 1),
    (101, 'E1', CURRENT_DATE, '08:10', '-34.9205', '-57.9536', 88, 2),
    (101, 'E1', CURRENT_DATE, '11:20', '-34.9150', '-57.9480', 77, 2),
    (101, 'E1', CURRENT_DATE, '15:50', '-34.9102', '-57.9420', 69, 2),
    (102, 'E1', CURRENT_DATE - 2, '13:00', '-31.4201', '-64.1888', 45, 2),
    (201, 'E2', CURRENT_DATE, '09:00', '-32.9442', '-60.6505', 90, 2);

INSERT INTO HORABIO (Horabiopers, HorabioEmp, Horabiodia, HorabioHora, HorabioLat, HorabioLon, HorabioApp, HoraBioOri, HoraBioFoto) VALUES
    (101, 'E1', CURRENT_DATE, '08:02:00', '-34.9206', '-57.9537', '1', 'mb', '\x0000ffd8ffe000104a46494600010100000100010000ffdb0043000d090a0b0a080d0b0a0b0e0e0d0f13201513121213271c1e17202e2931302e292d2c333a4a3e333646372c2d405741464c4e525352323e5a615a50604a51524fffdb0043010e0e0e131113261515264f352d354f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4f4fffc0001108003c005003012200021101031101ffc400190001010101010100000000000000000000000301040206ffc40020100101000201030500000000000000000000010211031231412122617191ffc400190100020301000000000000000000000000000501040602ffc4002311000202010500020301000000000000000001021103040512213141611451c1f0ffda000c03010002110311003f00fa5017c5200b649ba86d256c949b74809de59e25a4e59e66945ee7a452e3cd7fbefc2d7e06a2af814192cb372b57a3252569da2ab4d3a600490000010cf2eabf0ae77585419cdf75124e38578fb7fc1ded1822ef2bf7c40066c786e395c6ee3a25dcdc732dc57d9f47fb16a64a6f0bf1f684fbb608b82cabdf0f603502000003329bc6c73ba53cf8f7eb891ef3a29e68acb8d5b5f1f436db3551c4de39f49920ec32b4ee8d0dfc85f8e6b08f1871f9cbf1569b65d0cf1b79b22abe908774d5c6758a0eff006006804c000000002c97bc6492768d1cf18ddd7675c9d55f400747200007ffd9'::bytea),
    (101, 'E1', CURRENT_DATE, '17:58:00', '-34.9101', '-57.9419', '2', 'mb', NULL);

INSERT INTO BIOAPPHIST (PersId, PersEmp, PersNom, Fecha, hora, latitud, longitud, TipoSesion) VALUES
    (101, 'E1', 'Diego Fernández', CURRENT_DATE - 3, '08:00', '-34.9205', '-57.9536', 'Inicio'),
    (101, 'E1', 'Diego Fernández', CURRENT_DATE - 3, '18:05', '-34.9101', '-57.9419', 'Cierre'),
    (102, 'E1', 'Elena Torres', CURRENT_DATE - 1, '09:12', '-31.4201', '-64.1888', 'Inicio'),
    (101, 'E1', 'Diego Fernández', CURRENT_DATE, '08:01', '-34.9206', '-57.9537', 'Inicio'),
    (201, 'E2', 'Fabián López', CURRENT_DATE, '09:00', '-32.9442', '-60.6505', 'Inicio');

INSERT INTO APP_CONFIG (Empresa, ControlUbicacion, SolicitarPermisos, CierreSesion) VALUES ('E1', TRUE, TRUE, FALSE);
