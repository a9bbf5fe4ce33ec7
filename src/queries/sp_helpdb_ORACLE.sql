SELECT d.NAME,
       ROUND((SELECT SUM(f.BYTES) FROM dba_data_files f) / 1048576.0, 2) || ' MB' AS DB_SIZE,
       (SELECT u.USERNAME FROM dba_users u WHERE u.USER_ID = 0) AS OWNER,
       d.DBID,
       d.CREATED,
       d.OPEN_MODE AS STATUS,
       (SELECT p.VALUE FROM v$parameter p WHERE p.NAME = 'compatible') AS COMPATIBILITY_LEVEL
FROM v$database d
