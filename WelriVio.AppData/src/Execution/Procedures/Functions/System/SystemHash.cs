/*
 * Hashes a string argument with the algorithm named by the second argument and returns the digest
 * as uppercase hexadecimal. The input is encoded as UTF-8 before hashing. Empty data, an empty
 * algorithm name or an unsupported name each return null, and an unsupported name is also logged
 * as an error.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemHash : SystemFunction
    {
        public const string FunctionName = "Hash";
        /// <summary>
        /// Names are matched case-sensitively, so "sha256" is rejected.
        /// </summary>
        readonly HashSet<string> _supportedHashFunctions = new HashSet<string>();

        public SystemHash() : base(FunctionName, 2)
        {
            _supportedHashFunctions.Add("SHA256");
            _supportedHashFunctions.Add("SHA384");
            _supportedHashFunctions.Add("SHA512");
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var data = parameters[0].GetString();

            if (string.IsNullOrEmpty(data))
                return null;

            var hashFunctionParam = parameters[1].GetString();
            if (string.IsNullOrEmpty(hashFunctionParam))
                return null;
            
            if (!_supportedHashFunctions.Contains(hashFunctionParam))
            {
                Logger.Current.Error("Invalid hash function '{0}' specified as argument to System.Hash. Supported functions are SHA256, SHA384 and SHA512.", hashFunctionParam);
                return null;
            }

            var dataAsUtfArray = Encoding.UTF8.GetBytes(data);
            byte[] hashedData = null;
            // Each algorithm instance is disposed after one use. Every name in the set needs a
            // matching case here, because a name with no case leaves hashedData null and the
            // function returns null.
            switch (hashFunctionParam)
            {
                case "SHA256":
                    using (var sha256 = SHA256.Create())
                    {
                        hashedData = sha256.ComputeHash(dataAsUtfArray);
                    }
                    break;
                case "SHA384":
                    using (var sha384 = SHA384.Create())
                    {
                        hashedData = sha384.ComputeHash(dataAsUtfArray);
                    }
                    break;
                case "SHA512":
                    using (var sha512 = SHA512.Create())
                    {
                        hashedData = sha512.ComputeHash(dataAsUtfArray);
                    }
                    break;
            }

            // BitConverter gives pairs like "AB-01"; removing the hyphens yields 64 hex digits for
            // SHA256, 96 for SHA384 and 128 for SHA512.
            if (hashedData != null && hashedData.Length != 0)
                return BitConverter.ToString(hashedData).Replace("-", string.Empty).ToUpper();
            
            return null;
        }
    }
}
