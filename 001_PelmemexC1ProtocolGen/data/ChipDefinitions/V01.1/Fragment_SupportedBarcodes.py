"#####CHIP_BARCODE#####",
