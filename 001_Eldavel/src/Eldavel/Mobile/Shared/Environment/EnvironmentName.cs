/*
 * Names the four deployment environments, from DEV through to LIVE.
 */
using System;
namespace Eldavel.Mobile.Shared.Environment
{
    public enum EnvironmentName
    {
        DEV,
        DT,
        QA,
        LIVE
    }
}
