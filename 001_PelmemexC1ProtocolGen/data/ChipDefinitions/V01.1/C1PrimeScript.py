# #####SCRIPT_NAME#####
# Prime script made by Script Builder #####SOFTWARE_VERSION##### on #####YEARMONTHDAY#####.

SCRIPT_NAME = "#####SCRIPT_NAME#####"
SCRIPT_DESCRIPTION = "#####SCRIPT_DESCRIPTION#####"
LICENSE_TEXT = """#####LICENSE_TEXT#####"""

SUPPORTED_BARCODES = [
    <!SUPPORTED_BARCODES!>
]

LICENSED_SYSTEMS = [
    <!LICENSED_SYSTEMS!>
]


def info():
    script.CommonScriptNames.Add("#####LIBRARY_NAME#####")
    for mac in LICENSED_SYSTEMS:
        script.Macs.Add(mac)


def main():
    check_barcode(SUPPORTED_BARCODES)
    prime()
    finish()
