# #####SCRIPT_NAME#####
# Prime script made by Script Builder #####SOFTWARE_VERSION##### on #####YEARMONTHDAY#####.
from #####LIBRARY_NAME##### import *

SCRIPT_NAME = "#####SCRIPT_NAME#####"
SCRIPT_DESCRIPTION = "#####SCRIPT_DESCRIPTION#####"
LICENSE_TEXT = """#####LICENSE_TEXT#####"""

SUPPORTED_BARCODES = [
    <!SUPPORTED_BARCODES!>
]

LICENSED_SYSTEMS = [
    <!LICENSED_SYSTEMS!>
]


def main():
    check_license(LICENSE_TEXT, LICENSED_SYSTEMS)
    check_barcode(SUPPORTED_BARCODES)
    prime()
    finish()
