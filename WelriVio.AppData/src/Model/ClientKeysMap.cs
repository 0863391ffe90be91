using System.ComponentModel.DataAnnotations;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
   public partial class ClientKeysMap
   {
   }
}
