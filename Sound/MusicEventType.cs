/*
 * Defines exactly three named music events, started, stopped and ended; the private constructor
 * prevents any others.
 */
namespace Sound {
	public class MusicEventType : Util.CustomEnum<MusicEventType> {
		public static readonly MusicEventType STARTED = new MusicEventType( "Started" );
		public static readonly MusicEventType STOPPED = new MusicEventType( "Stopped" );
		public static readonly MusicEventType ENDED = new MusicEventType( "Ended" );

		private MusicEventType( string name ) : base( name ) { }
	}
}
