/*
 * Pairs a boolean with two texts so that a flag can be shown as a word or parsed from one. The
 * nested abstract ToggleOption stores the bool and holds all the logic. Each ToggleOptionNN
 * subclass only supplies its own true and false texts from StringLookup, plus two constructors:
 * one takes a bool, the other a SatReaderBase that is handed the new object through ReadFlag.
 * SelectedText turns the bool into the matching text. When set, it accepts the subclass's two
 * texts or one of two shared fallback texts, and throws SatFormatException for anything else.
 * ToggleOption02 alone also offers ready-made on and off instances.
 */
namespace QUAVIRA.Cad.Model.Acis
{
   /// <summary>
   /// A static outer class that only groups the nested types and holds no state of its own.
   /// </summary>
   internal static class ToggleOptions
   {
      /// <summary>
      /// Passed to SatReaderBase.ReadFlag as an IFlagHolder. The true and false texts are abstract,
      /// so each subclass gives its own pair while reading and parsing stay in this base.
      /// </summary>
      public abstract class ToggleOption : IFlagHolder
      {
         /// <summary>
         /// Every subclass in this file fetches this from StringLookup on each read; nothing is
         /// cached here.
         /// </summary>
         protected abstract string TrueText { get; }

         protected abstract string FalseText { get; }

         /// <summary>
         /// Private, so the sibling subclasses cannot chain to it; each of them chains to one of
         /// the two protected constructors instead.
         /// </summary>
         private ToggleOption()
         {
         }

         /// <summary>
         /// Sets the flag directly from the given bool, with no text lookup involved.
         /// </summary>
         protected ToggleOption( bool value )
         {
            this.isEnabled = value;
         }

         /// <summary>
         /// Hands the object to the reader before any derived constructor body runs. isEnabled
         /// starts as false and stays false unless the reader sets it. Overrides of TrueText and
         /// FalseText are still reached through virtual dispatch during construction. The overrides
         /// in this file read only StringLookup, so they need no derived state.
         /// </summary>
         protected ToggleOption( SatReaderBase reader )
         {
            reader.ReadFlag( this );
         }

         /// <summary>
         /// A plain get and set over isEnabled with no checks. SelectedText reads and writes the
         /// same field.
         /// </summary>
         public bool IsEnabled
         {
            get
            {
               return this.isEnabled;
            }
            set
            {
               this.isEnabled = value;
            }
         }

         /// <summary>
         /// Reads as TrueText when enabled and FalseText otherwise, so a value read here and
         /// written back restores the same state.
         /// </summary>
         public string SelectedText
         {
            get
            {
               if ( !this.IsEnabled )
               {
                  return this.FalseText;
               }

               return this.TrueText;
            }
            set
            {
               // Tests run in order: the subclass's own true text, its false text, then the two
               // shared fallbacks, and the first equal string wins. If a subclass gave the same
               // text for both states, it would parse as true. The comparison is ordinal and
               // case-sensitive.
               if ( value == this.TrueText )
               {
                  this.isEnabled = true;
               }
               else if ( value == this.FalseText )
               {
                  this.isEnabled = false;
               }
               else if ( value == StringLookup.GetString( 55525 ) )
               {
                  this.isEnabled = true;
               }
               else if ( value == StringLookup.GetString( 55523 ) )
               {
                  this.isEnabled = false;
               }
               else
               {
                  // Any other string ends here, including one that differs only in case. The
                  // offending value is appended to the looked-up message.
                  throw new SatFormatException( StringLookup.GetString( 55521 ) + value );
               }
            }
         }

         /// <summary>
         /// False by default until a constructor, the reader or a setter assigns it.
         /// </summary>
         private bool isEnabled;
      }

      /// <summary>
      /// Shown and parsed with the texts under lookup ids 55514 (true) and 55512 (false), plus the
      /// shared fallbacks.
      /// </summary>
      public class ToggleOption01 : ToggleOptions.ToggleOption
      {
         public ToggleOption01( bool value ) : base( value )
         {
         }

         /// <summary>
         /// Reading constructor: the base gives this object to reader.ReadFlag, and the flag is
         /// whatever that call leaves.
         /// </summary>
         public ToggleOption01( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55514 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55512 );
            }
         }
      }

      /// <summary>
      /// Shown and parsed with the texts under ids 55494 (true) and 55492 (false).
      /// </summary>
      public class ToggleOption02 : ToggleOptions.ToggleOption
      {
         public ToggleOption02( bool value ) : base( value )
         {
         }

         public ToggleOption02( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55494 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55492 );
            }
         }

         /// <summary>
         /// Both instances are shared objects whose IsEnabled can still be set, so a change made
         /// through one reference is seen by every user of that instance. This is the only subclass
         /// in this file with such instances.
         /// </summary>
         public static readonly ToggleOptions.ToggleOption02 OnInstance = new ToggleOptions.ToggleOption02( true );

         public static readonly ToggleOptions.ToggleOption02 OffInstance = new ToggleOptions.ToggleOption02( false );
      }

      /// <summary>
      /// Uses ids 55490 for true and 55497 for false.
      /// </summary>
      public class ToggleOption03 : ToggleOptions.ToggleOption
      {
         public ToggleOption03( bool value ) : base( value )
         {
         }

         public ToggleOption03( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55490 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55497 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55473 for true and 55486 for false. Like every subclass here, it adds no state
      /// beyond the base flag.
      /// </summary>
      public class ToggleOption04 : ToggleOptions.ToggleOption
      {
         public ToggleOption04( bool value ) : base( value )
         {
         }

         public ToggleOption04( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55473 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55486 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55482 for true and 55459 for false.
      /// </summary>
      public class ToggleOption05 : ToggleOptions.ToggleOption
      {
         public ToggleOption05( bool value ) : base( value )
         {
         }

         public ToggleOption05( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55482 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55459 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55465 for true and 55441 for false.
      /// </summary>
      public class ToggleOption06 : ToggleOptions.ToggleOption
      {
         public ToggleOption06( bool value ) : base( value )
         {
         }

         public ToggleOption06( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55465 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55441 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55430 for true and 55424 for false.
      /// </summary>
      public class ToggleOption07 : ToggleOptions.ToggleOption
      {
         public ToggleOption07( bool value ) : base( value )
         {
         }

         public ToggleOption07( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55430 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55424 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55415 for true and 55421 for false.
      /// </summary>
      public class ToggleOption08 : ToggleOptions.ToggleOption
      {
         public ToggleOption08( bool value ) : base( value )
         {
         }

         public ToggleOption08( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55415 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55421 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55395 for true and 55404 for false.
      /// </summary>
      public class ToggleOption09 : ToggleOptions.ToggleOption
      {
         public ToggleOption09( bool value ) : base( value )
         {
         }

         public ToggleOption09( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55395 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55404 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55381 for true and 55391 for false.
      /// </summary>
      public class ToggleOption10 : ToggleOptions.ToggleOption
      {
         public ToggleOption10( bool value ) : base( value )
         {
         }

         public ToggleOption10( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55381 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55391 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55385 for true and 55364 for false.
      /// </summary>
      public class ToggleOption11 : ToggleOptions.ToggleOption
      {
         public ToggleOption11( bool value ) : base( value )
         {
         }

         public ToggleOption11( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55385 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55364 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55374 for true and 55369 for false.
      /// </summary>
      public class ToggleOption12 : ToggleOptions.ToggleOption
      {
         public ToggleOption12( bool value ) : base( value )
         {
         }

         public ToggleOption12( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55374 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55369 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55347 for true and 55357 for false.
      /// </summary>
      public class ToggleOption13 : ToggleOptions.ToggleOption
      {
         public ToggleOption13( bool value ) : base( value )
         {
         }

         public ToggleOption13( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55347 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55357 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55334 for true and 55340 for false.
      /// </summary>
      public class ToggleOption14 : ToggleOptions.ToggleOption
      {
         public ToggleOption14( bool value ) : base( value )
         {
         }

         public ToggleOption14( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55334 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55340 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55313 for true and 55324 for false.
      /// </summary>
      public class ToggleOption15 : ToggleOptions.ToggleOption
      {
         public ToggleOption15( bool value ) : base( value )
         {
         }

         public ToggleOption15( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55313 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55324 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55302 for true and 55308 for false.
      /// </summary>
      public class ToggleOption16 : ToggleOptions.ToggleOption
      {
         public ToggleOption16( bool value ) : base( value )
         {
         }

         public ToggleOption16( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55302 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55308 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55795 for true and 55781 for false.
      /// </summary>
      public class ToggleOption17 : ToggleOptions.ToggleOption
      {
         public ToggleOption17( bool value ) : base( value )
         {
         }

         public ToggleOption17( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55795 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55781 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55784 for true and 55770 for false.
      /// </summary>
      public class ToggleOption18 : ToggleOptions.ToggleOption
      {
         public ToggleOption18( bool value ) : base( value )
         {
         }

         public ToggleOption18( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55784 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55770 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55757 for true and 55733 for false.
      /// </summary>
      public class ToggleOption19 : ToggleOptions.ToggleOption
      {
         public ToggleOption19( bool value ) : base( value )
         {
         }

         public ToggleOption19( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55757 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55733 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55740 for true and 55715 for false.
      /// </summary>
      public class ToggleOption20 : ToggleOptions.ToggleOption
      {
         public ToggleOption20( bool value ) : base( value )
         {
         }

         public ToggleOption20( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55740 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55715 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55702 for true and 55711 for false.
      /// </summary>
      public class ToggleOption21 : ToggleOptions.ToggleOption
      {
         public ToggleOption21( bool value ) : base( value )
         {
         }

         public ToggleOption21( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55702 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55711 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55704 for true and 55693 for false.
      /// </summary>
      public class ToggleOption22 : ToggleOptions.ToggleOption
      {
         public ToggleOption22( bool value ) : base( value )
         {
         }

         public ToggleOption22( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55704 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55693 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55664 for true and 55673 for false.
      /// </summary>
      public class ToggleOption23 : ToggleOptions.ToggleOption
      {
         public ToggleOption23( bool value ) : base( value )
         {
         }

         public ToggleOption23( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55664 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55673 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55663 for true and 55658 for false.
      /// </summary>
      public class ToggleOption24 : ToggleOptions.ToggleOption
      {
         public ToggleOption24( bool value ) : base( value )
         {
         }

         public ToggleOption24( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55663 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55658 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55636 for true and 55632 for false.
      /// </summary>
      public class ToggleOption25 : ToggleOptions.ToggleOption
      {
         public ToggleOption25( bool value ) : base( value )
         {
         }

         public ToggleOption25( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55636 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55632 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55644 for true and 55630 for false.
      /// </summary>
      public class ToggleOption26 : ToggleOptions.ToggleOption
      {
         public ToggleOption26( bool value ) : base( value )
         {
         }

         public ToggleOption26( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55644 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55630 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55625 for true and 55602 for false.
      /// </summary>
      public class ToggleOption27 : ToggleOptions.ToggleOption
      {
         public ToggleOption27( bool value ) : base( value )
         {
         }

         public ToggleOption27( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55625 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55602 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55610 for true and 55598 for false.
      /// </summary>
      public class ToggleOption28 : ToggleOptions.ToggleOption
      {
         public ToggleOption28( bool value ) : base( value )
         {
         }

         public ToggleOption28( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55610 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55598 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55570 for true and 55558 for false.
      /// </summary>
      public class ToggleOption29 : ToggleOptions.ToggleOption
      {
         public ToggleOption29( bool value ) : base( value )
         {
         }

         public ToggleOption29( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55570 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 55558 );
            }
         }
      }

      /// <summary>
      /// Uses ids 55562 for true and 56054 for false.
      /// </summary>
      public class ToggleOption30 : ToggleOptions.ToggleOption
      {
         public ToggleOption30( bool value ) : base( value )
         {
         }

         public ToggleOption30( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 55562 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 56054 );
            }
         }
      }

      /// <summary>
      /// Uses ids 56049 for true and 56059 for false.
      /// </summary>
      public class ToggleOption31 : ToggleOptions.ToggleOption
      {
         public ToggleOption31( bool value ) : base( value )
         {
         }

         public ToggleOption31( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 56049 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 56059 );
            }
         }
      }

      /// <summary>
      /// Uses ids 56033 for true and 56042 for false. No subclass in this file reuses another's
      /// pair or the ids of the shared fallbacks and error message.
      /// </summary>
      public class ToggleOption32 : ToggleOptions.ToggleOption
      {
         public ToggleOption32( bool value ) : base( value )
         {
         }

         /// <summary>
         /// Like every other reading constructor here, this one adds nothing to the base call, so
         /// parsing behaviour is the same for all subclasses.
         /// </summary>
         public ToggleOption32( SatReaderBase reader ) : base( reader )
         {
         }

         protected override string TrueText
         {
            get
            {
               return StringLookup.GetString( 56033 );
            }
         }

         protected override string FalseText
         {
            get
            {
               return StringLookup.GetString( 56042 );
            }
         }
      }
   }
}
