-- Stand-in for the company's SQL Server database: each table and column PersonRepository reads
-- or writes, in PostgreSQL. Loaded into the database siga, whose schema dbo holds USUARIO, so
-- that FetchUsers' three-part name SIGA.dbo.USUARIO resolves as written.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.USUARIO (
    UsrId  INT PRIMARY KEY,
    UsrNom VARCHAR(60) NOT NULL
);

CREATE TABLE IF NOT EXISTS PERSONAL (
    PersId  INT NOT NULL,
    PersEmp CHAR(8) NOT NULL,
    PersNom VARCHAR(60) NOT NULL,
    PRIMARY KEY (PersEmp, PersId)
);

CREATE TABLE IF NOT EXISTS UBICACION (
    UbiId     SERIAL PRIMARY KEY,
    UbiUsr    INT NOT NULL,
    UbiEmp    CHAR(8) NOT NULL,
    UbiFec    DATE NOT NULL,
    UbiHora   VARCHAR(8) NOT NULL,
    UbiLat    VARCHAR(20) NOT NULL,
    UbiLon    VARCHAR(20) NOT NULL,
    bateria   FLOAT NOT NULL,
    UbiOriApp INT
);

CREATE TABLE IF NOT EXISTS HORABIO (
    Horabiopers INT NOT NULL,
    HorabioEmp  CHAR(8) NOT NULL,
    Horabiodia  DATE NOT NULL,
    HorabioHora VARCHAR(8) NOT NULL,
    HorabioLat  VARCHAR(20) NOT NULL,
    HorabioLon  VARCHAR(20) NOT NULL,
    HorabioApp  VARCHAR(4) NOT NULL,
    HoraBioOri  VARCHAR(4) NOT NULL,
    HoraBioFoto BYTEA
);

CREATE TABLE IF NOT EXISTS BIOAPPHIST (
    PersId     INT NOT NULL,
    PersEmp    CHAR(8) NOT NULL,
    PersNom    VARCHAR(60) NOT NULL,
    Fecha      DATE,
    hora       TIME,
    latitud    VARCHAR(20),
    longitud   VARCHAR(20),
    TipoSesion VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS APP_CONFIG (
    Empresa           CHAR(8) PRIMARY KEY,
    ControlUbicacion  BOOLEAN NOT NULL,
    SolicitarPermisos BOOLEAN NOT NULL,
    CierreSesion      BOOLEAN NOT NULL
);
