# Common library for V01.1 chips (barcode 1772). The generated scripts import it from
# Scripts/Common. Each call records what the step does.

log = []


def check_license(license_text, licensed_systems):
    log.append(("license", len(licensed_systems)))


def check_barcode(supported_barcodes):
    log.append(("barcodes", tuple(supported_barcodes)))


def capture(name, config, inlet, capture_time, load_time, thermal_protocol):
    log.append(("capture", name, inlet, capture_time))


def flowthrough(name, config, inlet, reused, flowthrough_time, load_time, thermal_protocol):
    log.append(("flowthrough", name, inlet, flowthrough_time))


def mix(name, config, inlet, reused, neutralizer, neutralizer_reused, harmful, chamber, mix_time, load_time, mix_while_incubating, thermal_protocol):
    log.append(("mix", name, inlet, chamber, mix_time))


def backload(name, config, inlet, reused, chamber, load_time, thermal_protocol):
    log.append(("backload", name, inlet, chamber))


def harvest(name, config, inlet, thermal_protocol):
    log.append(("harvest", name, inlet))


def neutralize(name, config, inlet):
    log.append(("neutralize", name, inlet))


def prime(name="Prime", config="", inlet=""):
    log.append(("prime", name))


def finish():
    log.append(("finish",))
