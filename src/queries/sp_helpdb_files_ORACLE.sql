SELECT f.FILE_NAME AS NAME,
       f.FILE_ID,
       f.FILE_NAME,
       f.TABLESPACE_NAME,
       f.BYTES,
       f.MAXBYTES,
       f.INCREMENT_BY
FROM dba_data_files f
ORDER BY f.FILE_ID
