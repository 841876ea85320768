using System.Collections.Concurrent;
using FenvaLin.Player.Core.Audio;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.PlayHistory;
