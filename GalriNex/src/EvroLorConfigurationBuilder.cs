/*
 * Subclass of the .NET ConfigurationBuilder that overrides nothing, so the base class's
 * pass-through processing applies; its constructor only calls the base one.
 */
using System.Configuration;
using System.Security.Cryptography;
using Newtonsoft.Json;

using System.Net.Http;
using Microsoft.Graph;


using System.Net.Http.Headers;

namespace GalriNex
{
    public class EvroLorConfigurationBuilder : System.Configuration.ConfigurationBuilder
    {
        public EvroLorConfigurationBuilder() : base()
        {
        }
    }
}
