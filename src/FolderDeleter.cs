/*
 * Declares an empty class that has only a parameterless constructor.
 */
using static LorraRex.Functions;
using System.Security.Cryptography;

namespace LorraRex
{
    class FolderDeleter
    {
        public FolderDeleter()
        {
        }
    }
}
