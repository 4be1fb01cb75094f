-- Seed of the stand-in database. The reporting back end (CLS_BackEndMinetra): its users, reports,
-- books and the tables the reports read. The BIONE card provider (CLS_BackEndBione): the bio_* tables.
-- @db is the database file's own path, which the ConfiguracionDE book gives as the BIONE address.
CREATE TABLE usuarios (idproyecto INTEGER, usuario TEXT, password TEXT);
CREATE TABLE reportes (id INTEGER PRIMARY KEY, nombre TEXT, consulta TEXT);
CREATE TABLE books (cve_bloq INTEGER PRIMARY KEY, des_bloq TEXT);
CREATE TABLE ConfiguracionDE (ClientKeyBio TEXT, UrlBIO TEXT, IdProveedorTarjet INTEGER);
CREATE TABLE clientes (CLIENTID INTEGER PRIMARY KEY, RAZONSOCIAL TEXT, CVECTACONTABLE TEXT, RFC TEXT);
CREATE TABLE tarjetas (TARJETA TEXT PRIMARY KEY, CLIENTID INTEGER, SALDO REAL);
CREATE TABLE movimientos (TARJETA TEXT, PVENTA TEXT, NUMREF TEXT, CARGO REAL, CREDITO REAL, USUARIO TEXT);
CREATE TABLE bio_claves (clave TEXT);
CREATE TABLE bio_usuarios (id INTEGER PRIMARY KEY, usuario TEXT, password TEXT, email TEXT, campo TEXT, empresa TEXT);
CREATE TABLE bio_tarjetas (id INTEGER PRIMARY KEY, idUsuario INTEGER, usuario TEXT, tarjeta TEXT, moye TEXT, empresa TEXT, saldo REAL);

INSERT INTO usuarios VALUES (1, 'api', 'secreto');
INSERT INTO clientes VALUES (7, 'Comercial del Norte SA', '1105-007', 'CNO010101AB1');
-- A card with a holder, and one whose CLIENTID is negative: it exists with no holder.
INSERT INTO tarjetas VALUES ('5000111122223333', 7, 1234.5), ('5000444455556666', -1, 0);
INSERT INTO books VALUES (1, 'ConfiguracionDE');
INSERT INTO ConfiguracionDE VALUES ('clave-bio', @db, 1);

INSERT INTO bio_claves VALUES ('clave-bio');
INSERT INTO bio_usuarios VALUES (1, 'cnorte', 'bio', 'pagos@cnorte.mx', '', 'CNO');
INSERT INTO bio_tarjetas VALUES (1, 1, 'cnorte', '5000111122223333', 'MXN', 'CNO', 1234.5);

-- The card look-ups start from the number asked for, so a number that no card has still gives one
-- row, whose CLIENTID is null.
INSERT INTO reportes VALUES (1, 'API_TarjetasDisponibles',
  'SELECT t.CLIENTID, c.RAZONSOCIAL, t.SALDO FROM (SELECT @TARJETA AS num) p
   LEFT JOIN tarjetas t ON t.TARJETA = p.num LEFT JOIN clientes c ON c.CLIENTID = t.CLIENTID');
INSERT INTO reportes VALUES (2, 'API_GetSaldo',
  'SELECT t.CLIENTID, c.CVECTACONTABLE, c.RAZONSOCIAL, t.SALDO FROM (SELECT @TARJETA AS num) p
   LEFT JOIN tarjetas t ON t.TARJETA = p.num LEFT JOIN clientes c ON c.CLIENTID = t.CLIENTID');
INSERT INTO reportes VALUES (3, 'API_CargoyCredito',
  'INSERT INTO movimientos VALUES (@TARJETA, @PVENTA, @NUMREF, @CARGO, @CREDITO, @USUARIO);
   UPDATE tarjetas SET SALDO = SALDO + @CREDITO - @CARGO WHERE TARJETA = @TARJETA;
   SELECT SALDO AS Column1 FROM tarjetas WHERE TARJETA = @TARJETA');
INSERT INTO reportes VALUES (4, 'API_CargosYCreditosAplicados',
  'SELECT * FROM movimientos WHERE NUMREF = @NUMREF AND TARJETA = @TARJETA');
INSERT INTO reportes VALUES (5, 'API_TarjetasPorRFC',
  'SELECT t.TARJETA, t.SALDO FROM tarjetas t JOIN clientes c ON c.CLIENTID = t.CLIENTID WHERE c.RFC = @RFC');
