#!/bin/sh
# Stand-in for the vendor's import tool (MqAccounts.exe), a host program that is not rebuilt: it prints
# the arguments it got, appends them as one line to MqAccounts.log in its working directory, and exits 0.
echo "MqAccounts: $*"
echo "$*" >> MqAccounts.log
exit 0
