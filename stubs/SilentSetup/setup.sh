#!/bin/bash
# Stand-in for a Windows silent setup program (a host that can't run here), as started by
# InstallScriptExecutor: `setup.sh -s -f1<response file> -f2<result log> ...`.
# It installs nothing. It checks the response file the way a silent setup does and writes the
# [ResponseResult] section of the result log:
#   0   the response file exists and holds an [InstallShield Silent] section
#   -3  the response file lacks that section (required data not found in the Setup.iss file)
#   -8  no response file at the given path
response=""; log=""
for arg in "$@"; do
  case "$arg" in
    -f1*) response="${arg#-f1}" ;;
    -f2*) log="${arg#-f2}" ;;
  esac
done
response="${response//\"/}"; log="${log//\"/}"
if [ ! -f "$response" ]; then
  code=-8
elif grep -q '^\[InstallShield Silent\]' "$response"; then
  code=0
else
  code=-3
fi
if [ -n "$log" ]; then
  printf '[ResponseResult]\r\nResultCode=%s\r\n' "$code" > "$log"
fi
# A setup runs for a while; the caller reads the running process's main module.
sleep 2
exit 0
