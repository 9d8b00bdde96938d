/*
 * Produces random lowercase letters for the grid, weighted by a per-language frequency table, with
 * a queue of predetermined letters that can be served first. Initialize must run before
 * GetRandomChar, validChar or ForbidLetter, because all three read the table for the stored
 * language. ForbidLetter zeroes a letter's weight, and ReInitializeLettersFrequency rebuilds the
 * table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class WordsHelper {

	static System.Random rand=new System.Random();

	private static char lastValidCharacter;
	/// <summary>
	/// Scales a preferred letter's weight; e.g. 'q' at 0.0051 becomes 0.306 per attempt.
	/// </summary>
	const float PREFERRED_LETTERS_FREQUENCY_MULTIPLIER=60.0f;
	const float VOWEL_MULTIPLIER=1.05f;
	/// <summary>
	/// Letters are handed out in order before any random ones; a '0' character or NUL at the front
	/// means draw randomly this time, and that marker is consumed.
	/// </summary>
	static public List<char> respawnQueue=new List<char>();

	private static Dictionary<string,Dictionary<char,float>> letterFrequency=new Dictionary<string, Dictionary<char, float>>();
	private static bool initialized=false;

	/// <summary>
	/// Replaces the table for the language; only "it" gets entries, and any other ID is left with
	/// an empty table.
	/// </summary>
	private static void InitializeLetterFrequency(string langID){
		letterFrequency[langID]=new Dictionary<char, float>();
		switch(langID){
		case "it":
			letterFrequency[langID]['a']=0.12326999f;
			letterFrequency[langID]['b']=0.0092f;
			letterFrequency[langID]['c']=0.0450f;
			letterFrequency[langID]['d']=0.0373f;
			letterFrequency[langID]['e']=0.12379499f;
			letterFrequency[langID]['f']=0.0095f;
			letterFrequency[langID]['g']=0.0164f;
			letterFrequency[langID]['h']=0.0154f;
			letterFrequency[langID]['i']=0.11843999f;
			letterFrequency[langID]['j']=0.0f;
			letterFrequency[langID]['k']=0.0f;
			letterFrequency[langID]['l']=0.0651f;
			letterFrequency[langID]['m']=0.0251f;
			letterFrequency[langID]['n']=0.0688f;
			letterFrequency[langID]['o']=0.10321500f;
			letterFrequency[langID]['p']=0.0305f;
			letterFrequency[langID]['q']=0.0051f;
			letterFrequency[langID]['r']=0.0637f;
			letterFrequency[langID]['s']=0.0498f;
			letterFrequency[langID]['t']=0.0562f;
			letterFrequency[langID]['u']=0.03160500f;
			letterFrequency[langID]['w']=0.0f;
			letterFrequency[langID]['v']=0.0210f;
			letterFrequency[langID]['x']=0.0f;
			letterFrequency[langID]['y']=0.0f;
			letterFrequency[langID]['z']=0.0049f;
			break;
		default:
			break;
		}
	}
	private static string languadeID_=string.Empty;

	/// <summary>
	/// Only the first call sets the language; later calls with another ID are ignored.
	/// </summary>
	public static void Initialize(string languageID){
		if(!initialized){
			InitializeLetterFrequency(languageID);
			languadeID_=languageID;
		}
		initialized=true;
	}

	public static void ReInitializeLettersFrequency(){
		if(!initialized){
			throw new Exception("WordHelper not initialized!");
		}
		InitializeLetterFrequency(languadeID_);
	}

	public static char GetRandomChar(string preferredLetters="",bool considerRespawnQeueue=true){
		char c='-';
		// Random drawing happens when the queue is ignored, empty or headed by a '0' or NUL
		// marker; otherwise the head letter is returned directly.
		if(!considerRespawnQeueue || (respawnQueue.Count==0 || respawnQueue[0]=='0' || respawnQueue[0]==0)){
			// Rejection sampling: a uniform letter a-z (97..122) is kept only if a uniform double
			// falls below its weight, and never if it equals the previous result; e.g. 'a' at
			// about 0.123 survives roughly 12% of draws.
			while(!validChar(c) || c==lastValidCharacter){
				c=(char)rand.Next(97,123);
				float f=letterFrequency[languadeID_] [c];
				if(preferredLetters.Contains(c.ToString())){
					f*=PREFERRED_LETTERS_FREQUENCY_MULTIPLIER;
				}
				if(f<=(float)rand.NextDouble()){
					c='-';
				}
			}
			//Queue-based respawn character
			if(respawnQueue.Count>0){
				// A leading marker is consumed here even when considerRespawnQeueue is false,
				// while real queued letters stay in place in that case.
				if(respawnQueue[0]=='0' || respawnQueue[0]==0){
					respawnQueue.RemoveAt(0);
				}
			}
		}else{
			c=respawnQueue[0];
			respawnQueue.RemoveAt(0);
		}
		// Queued letters also count as the last character, so the next random draw avoids them.
		lastValidCharacter=c;
		return c;
	}
	public static char[,] GetRandomCharMatrix(int width,int height){
		// Indexed [x,y]; each cell calls GetRandomChar, so queued letters fill row by row starting
		// at y=0.
		char[,] matrix=new char[width,height];
		for(int y=0;y<height;y++){
			for(int x=0;x<width;x++){
				matrix[x,y]=GetRandomChar();
			}
		}
		return matrix;
	}
	public static bool validChar(char c){
		// Rejects the placeholder characters and any zero-weight letter, such as 'j' or a
		// forbidden one.
		if(c=='-' || c=='_' || c==' ' || c==0 || letterFrequency[languadeID_][c]==0){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Stays in effect until ReInitializeLettersFrequency rebuilds the table.
	/// </summary>
	public static void ForbidLetter(char c){
		letterFrequency[languadeID_][c]=0.0f;
	}
	static Dictionary<string,int> gf;
}
