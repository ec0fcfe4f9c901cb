prime(name="#####STEP_NAME#####", config="#####STEP_CONFIGURATION_INDEX#####", inlet="#####REAGENT_INLET#####")
