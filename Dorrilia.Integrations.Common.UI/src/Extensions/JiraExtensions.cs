/*
 * Builds a bug report template in wiki-style markup: a platform section filled from the arguments,
 * then empty headings for preconditions, steps, expected and real behaviour, workbook and log
 * file.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Extensions
{
    public static class JiraExtensions
    {
        public static string GenerateJiraBugText(double excelVersion,
                                                 string addinVersion,
                                                 string quatavioVersion, string environment, string customer, string workspace, string model, string module, string view)
        {
            // Only the OS major version is included, so 10.0.19045 appears as 10.
            return $@"
*+Platform+*
OS version:  {Environment.OSVersion.Version.Major};
Excel version: {excelVersion}
Add-in version: {addinVersion}
QUATAVIO version: {quatavioVersion}
Environment: {environment}
Customer: {customer}
Workspace: {workspace}
Model: {model}
Module: {module}
View: {view}

*+Preconditions+*

*+Steps to reproduce+*
#

*+Expected behaviour+*
#

*+Real behaviour (Bug)+*
# 

*+Excel workbook+*

*+Log File+*";
        }
    }
}
