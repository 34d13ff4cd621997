// Stand-in for the NuGet package IdGen, which is not served here: a snowflake id generator with
// only what UniqueIdHelper calls.
namespace IdGen
{
    /// <summary>
    /// Creates 64-bit ids: milliseconds since <see cref="Epoch"/> in the high 41 bits, the
    /// generator id in the next 10 bits and a per-millisecond sequence in the low 12 bits.
    /// </summary>
    public class IdGenerator
    {
        private const int GeneratorIdBits = 10;
        private const int SequenceBits = 12;
        private const long MaxSequence = (1L << SequenceBits) - 1;

        /// <summary>The fixed point in time from which the timestamp part counts.</summary>
        public static readonly DateTimeOffset Epoch = new DateTimeOffset(2015, 1, 1, 0, 0, 0, TimeSpan.Zero);

        private readonly int _generatorId;
        private readonly object _lock = new object();
        private long _lastTimestamp = -1;
        private long _sequence;

        public IdGenerator(int generatorId)
        {
            if (generatorId < 0 || generatorId >= 1 << GeneratorIdBits)
            {
                throw new ArgumentOutOfRangeException(nameof(generatorId), generatorId,
                    $"The generator id must be between 0 and {(1 << GeneratorIdBits) - 1}.");
            }
            _generatorId = generatorId;
        }

        public long CreateId()
        {
            lock (_lock)
            {
                var timestamp = Math.Max(Now(), _lastTimestamp);
                if (timestamp == _lastTimestamp)
                {
                    _sequence = (_sequence + 1) & MaxSequence;
                    if (_sequence == 0)
                    {
                        // The sequence of this millisecond is used up: wait for the next one.
                        while ((timestamp = Now()) <= _lastTimestamp)
                        {
                            Thread.SpinWait(100);
                        }
                    }
                }
                else
                {
                    _sequence = 0;
                }
                _lastTimestamp = timestamp;
                return (timestamp << (GeneratorIdBits + SequenceBits))
                       | ((long)_generatorId << SequenceBits)
                       | _sequence;
            }
        }

        private static long Now() => (long)(DateTimeOffset.UtcNow - Epoch).TotalMilliseconds;
    }
}
