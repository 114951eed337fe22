/*
 * Stand-in for aso.exe, the configuration tool that the browser starts for an account. It only
 * appends the arguments it got, one run a line, to aso.log in its own folder.
 */
using System;
using System.IO;

static class aso
{
    static void Main(string[] args)
    {
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aso.log"), string.Join(" ", args) + "\n");
    }
}
