harvest(name="#####STEP_NAME#####", config="#####STEP_CONFIGURATION_INDEX#####", inlet="#####REAGENT_INLET#####", thermal_protocol=#####THERMAL_PROTOCOL_FILE#####)
