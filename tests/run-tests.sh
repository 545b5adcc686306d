#!/usr/bin/env bash
# Builds the normal build and runs the tests. On Linux it first installs WPF's managed assemblies (see
# install-wpf-runtime.sh) and the fonts that the PDF tests draw with.
set -euo pipefail
cd "$(dirname "$0")/.."
if [ "$(uname -s)" = "Linux" ]; then
  bash tests/install-wpf-runtime.sh
fi
dotnet test tests/PurchaseManager.Tests -nologo
