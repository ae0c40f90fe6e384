#!/bin/sh
# Stand-in for the office's printers: starts CUPS with two queues that write each job to a file,
# as PostScript: "Bureau" (the default printer) and "Fax". Output: $SORTIE (/tmp/imprimantes).
set -e
SORTIE=${SORTIE:-/tmp/imprimantes}
mkdir -p "$SORTIE" && chmod 777 "$SORTIE"
if ! grep -q '^FileDevice Yes' /etc/cups/cups-files.conf; then
	echo 'FileDevice Yes' >> /etc/cups/cups-files.conf
	pkill -x cupsd && sleep 2 || true
fi
pgrep -x cupsd >/dev/null || cupsd
for i in 1 2 3 4 5 6 7 8 9 10; do lpstat -r >/dev/null 2>&1 && break; sleep 1; done
for q in Bureau Fax; do
	lpadmin -p "$q" -E -m drv:///sample.drv/generic.ppd -v "file://$SORTIE/$q.ps"
done
lpadmin -d Bureau
lpstat -p -d
