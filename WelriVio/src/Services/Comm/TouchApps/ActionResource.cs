/*
 * A CallMethodResource that adds only the section name "action"; building the URL, serializing the
 * body and parsing the reply all come from the base class.
 */
using Weltador.Cloud.Client.Entities;
using WelriVio.Database;
using Newtonsoft.Json;
using Weltador.Cloud.Client.Interfaces;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client.Utils;
using WelriVio.Metadata;
using WelriVio.AppData.Execution;
using WelriVio.Utility;
using WelriVio.Metadata.Cpi;
using WelriVio.AppData.Messages;

namespace WelriVio.Services.Comm.TouchApps
{
    class ActionResource : CallMethodResource
    {
        protected override string ResourceSection => "action";
    }
}
