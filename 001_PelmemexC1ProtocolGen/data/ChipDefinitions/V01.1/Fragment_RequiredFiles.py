"#####REQUIRED_FILE_PATH#####",
