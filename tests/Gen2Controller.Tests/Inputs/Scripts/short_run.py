# A short run: a wait from the common library, a sleep and a temperature step.
def info():
    script.Name = "Short run"
    script.Description = "Waits three seconds and heats the chip to 50 C (等待三秒)."
    script.Tags.Add("Test")
    script.CommonScriptNames.Add("testlib")
    script.RequiredFiles.Add("ThermalProtocols/pcr_short.pclc")

def main():
    executor.set_step("Wait")
    wait_seconds(1)
    executor.sleep(2)
    executor.set_step("Heat")
    thermocycler.SetTemperature(50.0, True, 1.0)
    executor.append_result("done")
