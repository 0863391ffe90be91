using WelriVio.Data;
using System.ComponentModel.DataAnnotations;

namespace WelriVio.AppData.Model
{
   public partial class CacheStatus
   {
   }
}
