#!/bin/bash
# Stand-in for RAIDBuilder's scripts\RaidCreate.vbs: runs diskpart on diskpartScript.vbs, the
# script RAIDBuilder has just written into the scripts folder, and exits with diskpart's exit code.
# Its one argument is that folder (spaces as hyphens); Mono's argument parsing drops the
# backslashes of the Windows path, so the folder is the one this runner lies in, which is the same.
# (bash, not sh: sh drops the variable ProgramFiles(x86), whose name is no shell name.)
exec mono "$(command -v diskpart.exe)" /s "$(dirname "$0")/diskpartScript.vbs"
