/*
 * Reads a JWT without validating its signature and returns the value of its
 * authentication_event_id claim.
 */
using Microsoft.IdentityModel.Tokens;
using Microsoft.Kiota.Abstractions;
using Newtonsoft.Json.Linq;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace LorraRex
{
    public static class X_JWTDecoder
    {
        public static string EventIDFromToken(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            var tokenS = handler.ReadToken(token) as JwtSecurityToken;
            // First throws InvalidOperationException when the token carries no such claim.
            return tokenS.Claims.First(claim => claim.Type == "authentication_event_id").Value;
        }
    }
}
