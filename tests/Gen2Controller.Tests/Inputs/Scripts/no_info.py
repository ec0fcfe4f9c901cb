# A script without info(): the library must not list it as valid.
def main():
    executor.sleep(1)
