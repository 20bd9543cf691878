/*
 * Holds a single isCancelled flag, which defaults to false.
 */
using System.Security.Cryptography;
using static LorraRex.Functions;

namespace LorraRex
{
    public class OauthCancelled
    {
        public bool isCancelled { get; set; }

        public OauthCancelled()
        {
        }
    }
}
