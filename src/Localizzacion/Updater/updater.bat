@echo off
rem Runs updater.ps1 with the arguments given, for an update by hand:
rem   updater.bat -ZipFile <zip> -TargetDir <program folder> -ExeFile <exe>
powershell.exe -NoProfile -ExecutionPolicy Bypass -File "%~dp0updater.ps1" %*
exit /b %ERRORLEVEL%
