/*
 * Maps the four fixed DeviceDirection strings to their CommandSLNF. SLNFAuto (null) and
 * DirectionUnset (empty string) have no entry. Looking up the empty string misses, and a null key
 * makes Dictionary throw ArgumentNullException.
 */
using ARC.Core;
using System.Collections.Generic;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Commands
{
    public static class SlnfMapping
    {        
        public static readonly Dictionary<string, CommandSLNF> Commands = new Dictionary<string, CommandSLNF>
        {            
            {DeviceDirection.SLNFFront, CommandSLNF.UseSlnfAndUseFront},               
            {DeviceDirection.SLNFBack, CommandSLNF.UseSlnfAndUseBack},               
            {DeviceDirection.SLNFRight, CommandSLNF.UseSlnfAndUseRight},               
            {DeviceDirection.SLNFLeft, CommandSLNF.UseSlnfAndUseLeft},               
        };
    }
}
