-- Stand-in for SQL Server: T-SQL functions and operators the pages' SQL uses, for the stand-in that speaks TDS and runs everything on PostgreSQL.
CREATE OR REPLACE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT localtimestamp';
CREATE OR REPLACE FUNCTION tsql_concat(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1 || $2';
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql_concat);
EXCEPTION WHEN duplicate_function THEN NULL;
END $$;
-- The stand-in sends `= ''` as text: SQL Server compares an integer with '' as with 0.
CREATE OR REPLACE FUNCTION tsql_int_eq_text(integer, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = coalesce(nullif(trim($2), ''''), ''0'')::int';
DO $$ BEGIN
  CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = text, FUNCTION = tsql_int_eq_text);
EXCEPTION WHEN duplicate_function THEN NULL;
END $$;
-- SQL Server stores '' given for a datetime as 1900-01-01.
CREATE OR REPLACE FUNCTION tsql_text_timestamp(text) RETURNS timestamp LANGUAGE sql STABLE STRICT AS $$SELECT timestamp_in(coalesce(nullif(trim($1), ''), '1900-01-01')::cstring, 0, -1)$$;
DO $$ BEGIN
  CREATE CAST (text AS timestamp) WITH FUNCTION tsql_text_timestamp(text) AS ASSIGNMENT;
EXCEPTION WHEN duplicate_object THEN NULL;
END $$;
