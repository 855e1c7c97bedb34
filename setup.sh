#!/usr/bin/env bash
# Prepara questa macchina (Debian) per compilare, provare e avviare il programma. Si può rilanciare.
set -euo pipefail
cd "$(dirname "$0")"

pacchetti="mono-complete libgdiplus xvfb chromium gcc poppler-utils imagemagick"
if ! dpkg -s $pacchetti >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $pacchetti >/dev/null
fi

# stand-in di dwmapi.dll (vedi stubs/dwmapi.c)
if [ ! -f /usr/local/lib/libdwmapi.so ] || [ stubs/dwmapi.c -nt /usr/local/lib/libdwmapi.so ]; then
  gcc -shared -fPIC -o /usr/local/lib/libdwmapi.so stubs/dwmapi.c
  ldconfig
fi

# Playwright non può scaricare il suo browser: usa il Chromium di Debian
shell="${PLAYWRIGHT_BROWSERS_PATH:-$HOME/.cache/ms-playwright}/chromium_headless_shell-1194/chrome-linux/headless_shell"
mkdir -p "$(dirname "$shell")"
ln -sf /usr/bin/chromium "$shell"
