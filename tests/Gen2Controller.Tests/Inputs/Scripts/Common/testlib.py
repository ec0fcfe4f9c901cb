# Common library used by the test scripts.
def wait_seconds(seconds):
    executor.sleep(seconds)
