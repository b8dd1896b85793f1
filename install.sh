#!/usr/bin/env bash
# Installs the Debian packages that the build, the programs, their stand-ins and the tests need.
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y --no-install-recommends mono-devel libmono-system-windows-forms4.0-cil libgdiplus \
  xvfb xdotool python3 python3-aiosmtpd gcc libc6-dev ca-certificates openssl \
  cups cups-client printer-driver-cups-pdf poppler-utils
