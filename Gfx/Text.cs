/*
 * Renders a string through a TextMesh on its own game object. When a positive maximum width is
 * given, it word-wraps the string by measuring words on that same TextMesh. Wrapping runs in
 * updateText at construction, on setText with a changed string, and on setScale, since widths
 * change with scale. updateText keeps the original in text_ and builds the wrapped form and line
 * count. Only then does it write the wrapped string back to the mesh, because measuring overwrites
 * the mesh text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Util;
using Math;

namespace Gfx {
	public class Text : Graphic {
		private static readonly char[] EMPTY_SPACES = new char[] {' ', '\t'};
		private static readonly char[] NEW_LINE = new char[] {'\n'};
		private static readonly float FONT_SCALE_MULTIPLIER = 3.0f; // Z Scale for GameObject
		private static readonly float FONT_SIZE_MULTIPLIER = 4.0f; // to properly scale fonts
		
		private string text_;
		private string textWrapped_;
		private int lineCount_;
		private float maxWidth_;
		private float spaceWidth_;
		private TextMesh textMesh_;
		
		public Text(string text, Font font, int fontSize, Color fontColor)
			: this(text, font, fontSize, fontColor, TextAlignment.Left, -1) {}
		public Text(string text, Font font, int fontSize, Color fontColor, TextAlignment alignment)
			: this(text, font, fontSize, fontColor, alignment, -1) {}
		/// <summary>
		/// A maxWidth of zero or less, as in the shorter overloads which pass -1, turns wrapping
		/// off.
		/// </summary>
		public Text(string text, Font font, int fontSize, Color fontColor, TextAlignment alignment, float maxWidth) {
			if (EditorUtilWrapper.IN_GAME_MODE) {
				text_ = text;
				textWrapped_ = text;
				maxWidth_ = maxWidth;
				
				// The object is named after the text up to its first space, for example Text_Hello
				// for "Hello world".
				string go_name = "Text_" + getFirstWord(text);
				
				GameObject go = new GameObject(go_name, typeof(MeshRenderer), typeof(TextMesh));
				textMesh_ = go.GetComponent<TextMesh>();
				
					go.transform.localScale *= FONT_SCALE_MULTIPLIER;
					
					// For some reason, font is upside down
					// so, there is a need to rotate it
					go.transform.Rotate(Vector3Util.UNIT_X, 180.0f);
				
				textMesh_.font = font;
				textMesh_.fontSize = Mathf.FloorToInt(fontSize * FONT_SIZE_MULTIPLIER);
				textMesh_.color = fontColor;
				textMesh_.alignment = alignment;
				
				spaceWidth_ = getSpaceWidth();
				
				Renderer r = go.GetComponent<Renderer>();
				r.material = font.material;
				
				if (alignment == TextAlignment.Center) {
					textMesh_.anchor = TextAnchor.MiddleCenter;
				}
				else if (alignment == TextAlignment.Left) {
					textMesh_.anchor = TextAnchor.MiddleLeft;
				}
				else {  // Right
					textMesh_.anchor = TextAnchor.MiddleRight;
				}
				
				updateText();
				
				setGameObject(go);
			}
		}
		public Text(Text o) : base(o) {
			text_ = o.text_;
			textWrapped_ = o.textWrapped_;
			lineCount_ = o.lineCount_;
			maxWidth_ = o.maxWidth_;
			spaceWidth_ = o.spaceWidth_;
			textMesh_ = gameObj_.GetComponent<TextMesh>();
		}
		
		private string getFirstWord(string text) {
			string[] words = text.Split(' ');
			return words[0];
		}
		
		public void setText(string text) {
			if (text_ != text) {
				text_ = text;
				updateText();
			}
		}
		
		public override void setScale(float scale) {
			base.setScale(scale);
			// After the base scale is applied, localScale is multiplied by 3 again, then the space
			// width and wrapping are recomputed.
			gameObj_.transform.localScale = gameObj_.transform.localScale * FONT_SCALE_MULTIPLIER;
			spaceWidth_ = getSpaceWidth();
			updateText();
		}
		
		protected override void SetAlphaToGameObject() {
			Color tc = textMesh_.color;
			tc.a = getAlpha();
			textMesh_.color = tc;
		}
		
		protected override void SetColorToGameObject(Color color) {
			textMesh_.color = color;
		}
		
		public string getText() {
			return text_;
		}
		
		public int getLineCount() {
			return lineCount_;
		}
		
		public Font getFont() {
			return textMesh_.font;
		}
		
		public Vector2 getTextCenterPos() {
			Renderer r = gameObj_.GetComponent<Renderer>();
			return r.bounds.center;
		}
		
		private void updateText() {
			// Measuring reads renderer bounds, so the object is switched on for the duration and
			// its previous active state is restored at the end.
			bool active = textMesh_.gameObject.activeSelf;
			textMesh_.gameObject.SetActive(true);
			
			lineCount_ = 1;
			if (maxWidth_ > 0) {
				textWrapped_ = "";
				
				List<string> wordTmp = splitText();
				// The first space-separated segment may hold newlines. Every piece before its last
				// is added as a line of its own, and the last piece opens the line being filled,
				// mergedWord.
				string seg = wordTmp[0];
				
				List<string> newLines = splitNewLines(seg);
				
				// NewLines: Se tiver linhas que já quebram, já adicionamos
				// ela mesmo que ultrapasse a maxWidth.
				int newLinesSize = newLines.Count - 1;
				int i = 0;
				string word;
				for (; i < newLinesSize; i++) {
					word = newLines[i];
					addLine(word);
				}
				
				string mergedWord = newLines[newLinesSize];
				float mergedWordWidth = getWordWidth(mergedWord);
				
				int wordTmpSize = wordTmp.Count;
				
				// Each later segment's first piece is tried on the current line with a space
				// before it. With maxWidth_ 100, space 10 and words 40 wide, two words make 90 and
				// fit, while a third makes 140 and starts a new line.
				for (i = 1; i < wordTmpSize; i++) {
					seg = wordTmp[i];
					newLines = splitNewLines(seg);
					
					// newLines: Caso seja uma quebra de linha
					newLinesSize = newLines.Count;
					word = newLines[0];
					
					float wordWidth = getWordWidth(word);
					float mergedSize = mergedWordWidth + spaceWidth_ + wordWidth;
					
					// A segment containing a newline closes the current line after its first piece
					// and adds its middle pieces as lines; its last piece opens the next line.
					if (newLinesSize > 1) {
						if (mergedSize <= maxWidth_) {
							addLine(mergedWord + ' ' + word);
						}
						else {
							addLine(mergedWord);
							addLine(word);
						}
						
						newLinesSize--;
						// Nao itera a partir do primeiro indice
						// pois ja fizemos isso para word
						for (int j = 1; j < newLinesSize; j++) {
							word = newLines[j];
							addLine(word);
						}
						
						mergedWord = newLines[newLinesSize];
						mergedWordWidth = getWordWidth(mergedWord);
					}
					else {
						if (mergedSize <= maxWidth_) {
							mergedWord = mergedWord + ' ' + word;
							mergedWordWidth = mergedSize;
						}
						else {
							// Add Last line:
							addLine(mergedWord);
							mergedWord = word;
							mergedWordWidth = wordWidth;
						}
					}
				}
				
				// Add Last line:
				addLine(mergedWord);
			}
			else {
				textWrapped_ = text_;
				// Without wrapping, the line count is the number of newline-separated pieces:
				// "a\nb" gives 2.
				lineCount_ = text_.Split(NEW_LINE).Length;
			}
			
			textMesh_.text = textWrapped_;
			textMesh_.gameObject.SetActive(active);
		}
		
		/// <summary>
		/// The first line adds no separator and no count, because lineCount_ already starts at 1.
		/// </summary>
		private void addLine(string line) {
			if (textWrapped_.Length > 0) {
				textWrapped_ = textWrapped_ + '\n' + line;
				lineCount_++;
			}
			else {
				textWrapped_ = line;
			}
		}
		
		private List<string> splitText() {
			string[] segments = text_.Split(EMPTY_SPACES);
			List<string> segmentList = new List<string>();
			foreach (string seg in segments) {
				segmentList.Add(seg);
			}
			return segmentList;
		}
		
		private List<string> splitNewLines(string segment) {
			string[] segments = segment.Split(NEW_LINE);
			List<string> segmentList = new List<string>();
			foreach (string seg in segments) {
				segmentList.Add(seg);
			}
			return segmentList;
		}
		
		/// <summary>
		/// Width of one space at the current font and scale, taken as the width of "x x" minus that
		/// of "xx". It leaves "xx" in the mesh.
		/// </summary>
		private float getSpaceWidth() {
			Renderer renderer = textMesh_.GetComponent<Renderer>();
			textMesh_.text = "x x";
			float width = renderer.bounds.size.x;
			textMesh_.text = "xx";
			width = width - renderer.bounds.size.x;
			
			return width;
		}
		
		/// <summary>
		/// Renders the word into the mesh and reads its width, so the mesh text is left changed. An
		/// empty word gives 0 without touching the mesh.
		/// </summary>
		private float getWordWidth(string word) {
			if (word == "") {
				return 0.0f;
			}
			else {
				Renderer renderer = textMesh_.GetComponent<Renderer>();
				textMesh_.text = word;
				return renderer.bounds.size.x;
			}
		}
		
		public override object Clone() {
			return new Text(this);
		}
	}
}
