#!/bin/bash
# Stand-in for Windows' format.com, which DriveFormatter runs from the PATH. It takes
# "DRIVE /FS:FAT32 /V:LABEL /A:32K /Q /X", where DRIVE is a disk image, asks format.com's
# questions and formats the image with mkfs.fat from dosfstools. Unlike format.com it gives up
# after 30 seconds without an answer, so a run that fails to answer ends.
drive=$1
shift
fat=32
label=
cluster=
for arg; do
    case $arg in
        /FS:FAT|/fs:fat) fat=16 ;;
        /FS:*|/fs:*) fat=32 ;;
        /V:*|/v:*) label=${arg#*:} ;;
        /A:*|/a:*) cluster=${arg#*:} ;;
    esac
done

echo "Insert new disk for drive $drive"
printf 'and press ENTER when ready...'
read -r -t 30 enter || exit 1
echo
printf 'Proceed with Format (Y/N)? '
read -r -t 30 answer || exit 1
echo
[ "$answer" = Y ] || exit 1

set -- -F "$fat"
[ -n "$label" ] && set -- "$@" -n "$label"
if [ -n "$cluster" ]; then
    case $cluster in
        *K|*k) bytes=$(( ${cluster%?} * 1024 )) ;;
        *) bytes=$cluster ;;
    esac
    set -- "$@" -S 512 -s $(( bytes / 512 ))
fi
mkfs.fat "$@" "$drive" || exit $?
echo "Format complete."
