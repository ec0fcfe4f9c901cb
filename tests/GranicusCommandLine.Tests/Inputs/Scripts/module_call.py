# Sleeps when the file is read, outside main().
executor.sleep(10)

def main():
    executor.sleep(60)
