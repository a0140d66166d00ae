# Builds the collector, the stand-ins of stubs/ and the tests; "make test" runs the tests,
# "make run MODE=mini" (or full) runs the collector under Mono with the stand-ins found.
export LD_LIBRARY_PATH := $(CURDIR)/stubs/bin
export PATH := $(CURDIR)/stubs/bin:$(PATH)

build:
	mkdir -p stubs/bin
	gcc -shared -fPIC -o stubs/bin/libDbgHelp.so stubs/dbghelp.c
	dotnet build -v q stubs/reg -o stubs/bin
	chmod +x stubs/bin/reg.exe
	dotnet build -v q tests

test: build
	dotnet test --no-build tests

run: build
	mono src/bin/Debug/net48/Collector.exe $(MODE)
