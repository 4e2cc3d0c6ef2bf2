# Installs an update of Localizacion from a zip. Form1's update button runs it as
#   updater.ps1 -ZipFile <zip> -TargetDir <program folder> -ExeFile <running exe>
# It prints "Ya tenés la última versión" when the zip holds the same exe. Otherwise it starts a
# detached step of itself that waits until the program has ended, copies the new files over
# TargetDir and starts the program again with the arguments saved in params.txt beside the zip.
# On failure it writes why on stderr and ends with 1. Runs under Windows PowerShell 5.1 and 7.
param(
    [Parameter(Mandatory = $true)][string]$ZipFile,
    [Parameter(Mandatory = $true)][string]$TargetDir,
    [Parameter(Mandatory = $true)][string]$ExeFile,
    [string]$SourceDir,
    [int]$WaitPid = 0
)
$ErrorActionPreference = 'Stop'
$TargetDir = $TargetDir.TrimEnd('\', '/')
$updateDir = Split-Path -Parent $ZipFile
try {
    if ($SourceDir) {
        if ($WaitPid) { Wait-Process -Id $WaitPid -ErrorAction SilentlyContinue }
        while ($true) {
            try { [IO.File]::Open($ExeFile, 'Open', 'ReadWrite', 'None').Close(); break }
            catch { Start-Sleep -Seconds 1 }
        }
        Copy-Item -Path (Join-Path $SourceDir '*') -Destination $TargetDir -Recurse -Force
        $params = Get-Content -Path (Join-Path $updateDir 'params.txt') -Raw
        if ($IsLinux -or $IsMacOS) { Start-Process -FilePath 'mono' -ArgumentList "`"$ExeFile`" $params" }
        else { Start-Process -FilePath $ExeFile -ArgumentList $params }
        exit 0
    }

    $work = Join-Path $updateDir 'nueva'
    if (Test-Path $work) { Remove-Item -Path $work -Recurse -Force }
    Expand-Archive -Path $ZipFile -DestinationPath $work -Force
    $exeName = Split-Path -Leaf $ExeFile
    $newExe = Get-ChildItem -Path $work -Recurse -Filter $exeName | Select-Object -First 1
    if (-not $newExe) { throw "El zip no contiene $exeName." }
    if ((Get-FileHash -Path $newExe.FullName).Hash -eq (Get-FileHash -Path $ExeFile).Hash) {
        Write-Output 'Ya tenés la última versión'
        exit 0
    }

    # PowerShell 7 knows the program's process; Windows PowerShell waits on the exe's lock alone.
    $parent = (Get-Process -Id $PID).Parent
    $waitPidArg = if ($parent) { $parent.Id } else { 0 }
    $stepArgs = @('-NoProfile', '-ExecutionPolicy', 'Bypass', '-File', "`"$PSCommandPath`"",
        '-ZipFile', "`"$ZipFile`"", '-TargetDir', "`"$TargetDir`"", '-ExeFile', "`"$ExeFile`"",
        '-SourceDir', "`"$($newExe.DirectoryName)`"", '-WaitPid', $waitPidArg)
    Start-Process -FilePath 'powershell.exe' -ArgumentList $stepArgs `
        -RedirectStandardOutput (Join-Path $updateDir 'update.log') -RedirectStandardError (Join-Path $updateDir 'update.err')
    exit 0
}
catch {
    [Console]::Error.WriteLine($_.Exception.Message)
    exit 1
}
