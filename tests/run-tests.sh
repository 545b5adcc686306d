#!/usr/bin/env bash
# Builds the normal build and runs the tests. On Linux it first installs WPF's managed assemblies (see
# install-wpf-runtime.sh), the fonts that the PDF tests draw with and pdftotext, which reads
# their PDFs back.
set -euo pipefail
cd "$(dirname "$0")/.."
if [ "$(uname -s)" = "Linux" ]; then
  bash tests/install-wpf-runtime.sh
  if [ ! -f /usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf ] || ! command -v pdftotext >/dev/null; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q fonts-liberation poppler-utils
  fi
fi
dotnet test tests/PurchaseManager.Tests -nologo
