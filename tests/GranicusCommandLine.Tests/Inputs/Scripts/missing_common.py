# Needs a common script the instrument does not have.
def info():
    script.CommonScriptNames.Add("absent_library")

def main():
    hold(60)
