# Common library: steps the scripts share.
def hold(seconds):
    executor.sleep(seconds)
