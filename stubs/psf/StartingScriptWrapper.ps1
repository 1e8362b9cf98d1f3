# Stand-in for StartingScriptWrapper.ps1 of Microsoft's Package Support Framework, a PowerShell script that the editor copies into the package and never runs.
