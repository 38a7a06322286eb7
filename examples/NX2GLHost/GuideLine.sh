#!/bin/sh
# Stands for GuideLine (the JalvoVo program, not runnable yet) in the NX2GLHost example. NX2GL starts it as
# Bin\GuideLine.exe "<model>.wrl" NX2GL and reads <model>.melnotor when it ends; this one saves the model it is
# given as it is, as a user who opens it in GuideLine and saves it at once.
cp "$1" "${1%.*}.melnotor"
