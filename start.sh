#!/usr/bin/env bash
# Starts one part of the product from bin/, as it is installed, with the environment it needs:
#   ./start.sh tdpexc | schedlaunch ARGS | managedcapacityhistory WORKLOAD | schtasks ARGS | console | pwsh [ARGS]
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
BIN="$ROOT/bin"
export VALMEBEX_HOME="${VALMEBEX_HOME:-$BIN}"
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$VALMEBEX_HOME/registry}"
export MONO_EVENTLOG_TYPE="${MONO_EVENTLOG_TYPE:-local:$VALMEBEX_HOME/eventlog}"
export MONO_IOMAP=all
cd "$VALMEBEX_HOME"
mkdir -p TDPSql TDPExchange FlashCopyManager && touch TDPSql/tdpsql.cfg && ln -sf "$BIN/tdpsqlc.exe" TDPSql/ && ln -sf "$BIN/tdpexcc.exe" TDPExchange/ && ln -sf "$BIN/fcmcli.exe" FlashCopyManager/
what="$1"
shift || true
case "$what" in
  tdpexc) exec mono "$BIN/tdpexc.exe" "$@" ;;
  schedlaunch) exec mono "$BIN/SchedLaunch.exe" "$@" ;;
  managedcapacityhistory) exec mono "$BIN/ManagedCapacityHistory.exe" "$@" ;;
  schtasks) exec mono "$BIN/schtasks.exe" "$@" ;;
  console) exec mono "$BIN/mmc.exe" "$BIN/Fm.Ux.dll" "$@" ;;
  pwsh) m="Set-Location \$env:VALMEBEX_HOME; [Environment]::CurrentDirectory = \$env:VALMEBEX_HOME; Import-Module '$BIN/fmmodulesql.dll', '$BIN/fmmoduleexc.dll', '$BIN/fmmodulefs.dll', '$BIN/fmmodulemmc.dll'"
    a=(); while [ $# -gt 0 ] && [[ ! "${1,,}" =~ ^-(c|command)$ ]]; do a+=("$1"); shift; done
    cd "$ROOT"; if [ $# -gt 0 ]; then shift; exec dotnet pwsh "${a[@]}" -Command "$m; $*"; fi
    exec dotnet pwsh "${a[@]}" -NoExit -Command "$m" ;;
  *) echo "usage: $0 tdpexc | schedlaunch ARGS | managedcapacityhistory WORKLOAD | schtasks ARGS | console | pwsh [ARGS]" >&2; exit 2 ;;
esac
