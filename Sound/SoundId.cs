/*
 * Each new SoundId takes the next integer from a static counter shared by all instances, and a
 * clone keeps its source's id.
 */
using System;

namespace Sound {
  /// <summary>
  /// 1再生できる音の種類
  /// </summary>
  public class SoundId : ICloneable {

    private static int NextId_ = 0;
    internal readonly int id_;
    internal SoundId() {
      id_ = NextId_++;
    }

    private SoundId(SoundId o) {
      id_ = o.id_;
    }

    /// <summary>
    /// 複製する.
    /// </summary>
    public object Clone() {
      return new SoundId(this);
    }
  }
}
