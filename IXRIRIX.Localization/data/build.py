# Builds Areas.db and Languages.db from their .sql sources beside this script.
import os, sqlite3
here = os.path.dirname(os.path.abspath(__file__))
for name in ("Areas", "Languages"):
    db = os.path.join(here, name + ".db")
    if os.path.exists(db):
        os.remove(db)
    with sqlite3.connect(db) as c:
        c.executescript(open(os.path.join(here, name + ".sql")).read())
