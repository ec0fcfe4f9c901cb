# A script licensed to another instrument only.
def info():
    script.Name = "Licensed elsewhere"
    script.Macs.Add("00:11:22:33:44:55")

def main():
    executor.sleep(1)
