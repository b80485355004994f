-- Stand-in data for the application server stub: made anew in memory at each start.
create table usuarios (usuario text primary key, clave text, nombre text);
create table empleados (id integer primary key, empresa text, nombre text, salario double);
create table programas (codigo text primary key, ruta text);
create table salidas (programa text, usuario text, fecha text);
create table rmt (id integer primary key, usuario text, empresa text, datos text);

insert into usuarios values ('admin', 'clave1', 'Administrador');
insert into usuarios values ('ana', 'secreta', 'Ana Gómez');

insert into empleados values (1, '01', 'Carlos Ruiz', 2500.5);
insert into empleados values (2, '01', 'Lucía Pérez', 3100);
insert into empleados values (3, '02', 'Jorge Díaz', 1800);
insert into empleados values (4, '02', 'Marta León', null);

insert into programas values ('NOMINA', 'C:\Programas\Nomina.exe');
insert into programas values ('PERSONAL', 'C:\Programas\Personal.exe');
