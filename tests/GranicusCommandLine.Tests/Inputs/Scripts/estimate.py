# Ramps at the PCR protocol's rate (2.5 C/s in the system's ramp rates): a 60 s wait, 25 to 95 C
# (28 s), a 30 s hold from the common library and 95 to 45 C (20 s): 00:02:18 in all.
def info():
    script.Name = "Estimate"
    script.CommonScriptNames.Add("steps")
    script.RequiredFiles.Add("ThermalProtocols\\pcr.pclc")

def main():
    protocol = pclmanager.LoadProtocol("ThermalProtocols\\pcr.pclc")
    thermocycler.SetRampRate(protocol.RampRate.ActualRampRate)
    executor.sleep(60)
    thermocycler.SetTemperature(95.0, True, 1.0)
    hold(30)
    thermocycler.SetTemperature(45.0, True, 1.0)
