# Defines its steps but no main().
def run():
    executor.sleep(60)
