#!/bin/sh
# Starts the game with a microphone and speakers on a machine without sound hardware (README.md,
# "Microphone"): a PulseAudio server with two null sinks, "mic", whose monitor the game records
# from, and "speaker", which the game plays into. Without DISPLAY the game runs in Xvfb.
cd "$(dirname "$0")" || exit 1
export XDG_RUNTIME_DIR="${XDG_RUNTIME_DIR:-/tmp/jamstudio-pulse}"
mkdir -p -m 700 "$XDG_RUNTIME_DIR"
pulseaudio --check 2>/dev/null || pulseaudio -D --exit-idle-time=-1 -n --load=module-native-protocol-unix \
    --load="module-null-sink sink_name=speaker sink_properties=device.description=Speaker" \
    --load="module-null-sink sink_name=mic sink_properties=device.description=Microphone"
pactl set-default-sink speaker && pactl set-default-source mic.monitor || exit 1
export ALSOFT_DRIVERS=pulse
if [ -n "$DISPLAY" ]; then exec dotnet run --project 002_JamStudio; fi
exec xvfb-run -a -s "-screen 0 1280x720x24" dotnet run --project 002_JamStudio
