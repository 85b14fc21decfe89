/*
 * Checks the CadLibConv program's command line from outside. The program's assembly is loaded by
 * name, and its Options type is found by reflection. Parse then builds that type with a compiled
 * factory and calls the CommandLine library's generic ParseArguments on it, and Get reads the
 * results back as boxed objects. A second test runs the built program under mono with a command
 * line that has no output and expects a refusal on standard error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using CommandLine;
using Xunit;

namespace QUAVIRA.Tests.CadLibConv
{
	public class CadLibConvTests
	{
		/// <summary>
		/// Loaded once for the class, and Parse and Get rely on it.
		/// </summary>
		private static readonly Assembly Program = Assembly.Load( "CadLibConv" );
		private static readonly Type OptionsType = Program.GetType( "CadLibConv.Options" );

		/// <summary>
		/// Parses as the program does (a factory handing in the options).
		/// </summary>
		private static object Parse( params string[] args )
		{
			// Options is known only as a Type, so an expression tree compiles a parameterless
			// constructor call into the Func delegate that ParseArguments takes.
			Delegate factory = Expression.Lambda( Expression.New( OptionsType ) ).Compile();
			// Single throws unless exactly one generic definition matches: the one with one type
			// argument and a Func`1 first parameter. It is then closed over OptionsType.
			MethodInfo parse = typeof( Parser ).GetMethods().Single( m => m.Name == "ParseArguments" && m.IsGenericMethodDefinition
				&& m.GetGenericArguments().Length == 1 && m.GetParameters()[0].ParameterType.Name == "Func`1" ).MakeGenericMethod( OptionsType );
			// A null HelpWriter keeps the parser's help and error text out of the test output.
			object result = parse.Invoke( new Parser( settings => settings.HelpWriter = null ), new object[] { factory, args } );
			return result.GetType().GetProperty( "Value" ).GetValue( result );
		}

		private static object Get( object options, string name ) => OptionsType.GetProperty( name ).GetValue( options );

		[Fact]
		public void EachFormOfTheCommandLineParsesToItsOptions()
		{
			// Assert.Equal here compares a boxed int with the property's boxed value, so the
			// property must be an int to pass.
			object options = Parse( "-i", "in.dxf", "-o", "out.jpg", "-f", "jpg", "-w", "640", "-h", "480", "-q", "95" );
			Assert.Equal( "in.dxf", Get( options, "Src" ) );
			Assert.Equal( "out.jpg", Get( options, "Dest" ) );
			// ToString lets this pass whether format is an enum or a string whose text is "jpg".
			Assert.Equal( "jpg", Get( options, "format" ).ToString() );
			Assert.Equal( 640, Get( options, "Width" ) );
			Assert.Equal( 480, Get( options, "Height" ) );
			Assert.Equal( 95, Get( options, "Quality" ) );

			options = Parse( "--input", "in.dwg", "--output", "out.pdf", "--format", "pdf" );
			Assert.Equal( "in.dwg", Get( options, "Src" ) );
			Assert.Equal( "out.pdf", Get( options, "Dest" ) );
			Assert.Equal( "pdf", Get( options, "format" ).ToString() );
			// Left out, the size is 8000 by 8000 and the JPEG quality 80.
			Assert.Equal( 8000, Get( options, "Width" ) );
			Assert.Equal( 8000, Get( options, "Height" ) );
			Assert.Equal( 80, Get( options, "Quality" ) );
		}

		[Fact]
		public void ABadCommandLineIsRefused()
		{
			// The program where it was built (the test runner may run a shadow copy of it, without the library).
			string exe = new Uri( Program.CodeBase ).LocalPath;
			// The path is quoted so that a path with spaces stays one argument. With -o missing,
			// the program must refuse.
			ProcessStartInfo start = new ProcessStartInfo( "mono", "\"" + exe + "\" -i in.dxf -f png" )
			{
				UseShellExecute = false,
				RedirectStandardError = true,
				RedirectStandardOutput = true,
			};
			using ( Process process = Process.Start( start ) )
			{
				// Standard error is read to its end before waiting for the exit.
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.Contains( "Command line is invalid", error );
				Assert.NotEqual( 0, process.ExitCode );
			}
		}
	}
}
