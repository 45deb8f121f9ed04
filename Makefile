# make test: builds the two stand-ins and the tests, then runs the tests. make run: starts the site.
build:
	mkdir -p src/bin
	mcs -target:library -out:src/bin/DevExpress.Web.dll -r:System.Web.dll -r:System.Data.dll -r:System.Drawing.dll stubs/DevExpress/*.cs
	dotnet build stubs/SqlServer/SqlServer.csproj -c Release -o out/sqlserver

test: build
	dotnet test tests/Tests.csproj

run: build
	bash host/start.sh

.PHONY: build test run
