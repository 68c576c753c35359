using System.IO;
using SELSALIO.Common;

namespace SELSALIO.Common.File {
}
