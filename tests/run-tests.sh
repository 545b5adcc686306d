#!/usr/bin/env bash
# Builds the normal build and runs the tests. On Linux it first installs WPF's managed assemblies (see
# install-wpf-runtime.sh) and the fonts that the PDF tests draw with.
set -euo pipefail
cd "$(dirname "$0")/.."
if [ "$(uname -s)" = "Linux" ]; then
  bash tests/install-wpf-runtime.sh
  if [ ! -f /usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf ]; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q fonts-liberation
  fi
fi
dotnet test tests/PurchaseManager.Tests -nologo
