#!/usr/bin/env bash
# Makes the registry keys Windows always has but Mono's file registry lacks (HKCU ...\Run and
# HKLM CentralProcessor\0 with ProcessorNameString), so OpenSubKey on them is not null.
set -u

xml_escape()
{
    printf '%s' "$1" | sed -e 's/&/\&amp;/g' -e 's/</\&lt;/g' -e 's/>/\&gt;/g' \
        -e 's/"/\&quot;/g' -e "s/'/\\&apos;/g"
}

# HKCU Software\Microsoft\Windows\CurrentVersion\Run: the folder, and an empty values file if none.
run_key="${HOME:-/root}/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"
mkdir -p "$run_key"
[ -e "$run_key/values.xml" ] || printf '<values></values>\n' > "$run_key/values.xml"

# HKLM HARDWARE\DESCRIPTION\System\CentralProcessor\0: needs root, else skipped quietly.
hklm=/etc/mono/registry
if [ -w "$hklm" ]; then
    cpu_key="$hklm/LocalMachine/hardware/description/system/centralprocessor/0"
    mkdir -p "$cpu_key" 2>/dev/null || exit 0
    cpu_name=$(sed -n 's/^model name[[:space:]]*:[[:space:]]*//p' /proc/cpuinfo 2>/dev/null | head -n 1)
    if [ -n "$cpu_name" ]; then
        entry="<value name=\"ProcessorNameString\" type=\"string\">$(xml_escape "$cpu_name")</value>"
        values="$cpu_key/values.xml"
        if [ -s "$values" ] && grep -q '</values>\|<values */>' "$values"; then
            # Keep the other values (Mono may split one over lines); replace only this one.
            ENTRY=$entry perl -0777 -i -pe 's#<value\s+name="ProcessorNameString"\s[^>]*>.*?</value>\s*##s;
                s#<values\s*/>#<values>\n</values>#; s#\s*</values>#\n  $ENV{ENTRY}\n</values>#' "$values"
        else
            printf '<values>\n  %s\n</values>\n' "$entry" > "$values"
        fi
    fi
fi
exit 0
