#!/bin/bash
# Stand-in for RAIDBuilder's scripts\PowerOn.vbs: its argument lists the bays to keep powered
# ("hdd1,hdd3,"); every other bay of the board is switched off. A bay's power is hddN.power in the
# board stand-in's state <ProgramFiles(x86)>/ExampleVendor/WSUtil/device/board.txt; the number of
# bays is <PLATFORM_TYPE><boardId>MaxHdd of the feature settings, micon/etc/feature.txt.
# (bash, not sh: sh drops the variable ProgramFiles(x86), whose name is no shell name.)
root="$(printenv 'ProgramFiles(x86)')/ExampleVendor/WSUtil"
board="$root/device/board.txt"
platform=$(sed -n 's/^PLATFORM_TYPE=//p' "$root/micon/etc/feature.txt")
id=$(sed -n 's/^boardId=//p' "$board")
max=$(sed -n "s/^$platform${id:-2}MaxHdd=//p" "$root/micon/etc/feature.txt")
grep -v '^hdd[0-9]*\.power=' "$board" > "$board.new"
for n in $(seq 1 "$max"); do
    case ",$1" in
        *",hdd$n,"*) echo "hdd$n.power=1" ;;
        *) echo "hdd$n.power=0" ;;
    esac >> "$board.new"
done
mv "$board.new" "$board"
