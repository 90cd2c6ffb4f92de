/*
 * Fills the shared templates_Open list with 68 RoomTemplate grids and returns that same list. Each
 * grid is written inline as rows of text built from 'F', comma, 'C', lowercase 'f', 'H' and space
 * characters. The method first empties the field, then adds the templates in the order written, so
 * list positions 0 to 67 follow source order. Last, it can append TimesToCopy extra entries for
 * every template. The caller gets the field itself, not a new list, so the next call clears and
 * refills the list any earlier caller still holds.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class InteriorGenerator
{
	/// <summary>
	/// Returns templates_Open holding the 68 inline templates plus TimesToCopy further entries per
	/// template, appended after them. With the default 0, or any negative value, the copy loop
	/// never adds anything and 68 entries come back. With TimesToCopy = 3 the result has 68 × 4 =
	/// 272 entries.
	/// </summary>
	List<RoomTemplate> GetOpenTemplates(int TimesToCopy = 0)
	{
		// Emptying the field first keeps repeated calls from stacking a second set of 68 templates
		// on top of the first; without it each call would grow the list.
		if (templates_Open.Count > 0) templates_Open.Clear();
		// Index 0 is 8 rows of 20 characters: all-'F' rows at the top and bottom, with six
		// all-comma rows between them that reach both side edges.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFF",  //0
				",,,,,,,,,,,,,,,,,,,,",  //1
				",,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,,,,,,,,,,,,,",  //5
				",,,,,,,,,,,,,,,,,,,,",  //6
				"FFFFFFFFFFFFFFFFFFFF",  //7
			}
		));
		// Index 1 keeps the first seven rows of index 0 and adds three rows with 'F' only at
		// columns 0 and 19, then a closing 'F' row. Only rows 1–6 reach the side edges.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFF",  //0
				",,,,,,,,,,,,,,,,,,,,",  //1
				",,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,,,,,,,,,,,,,",  //5
				",,,,,,,,,,,,,,,,,,,,",  //6
				"F,,,,,,,,,,,,,,,,,,F",  //7
				"F,,,,,,,,,,,,,,,,,,F",  //8
				"F,,,,,,,,,,,,,,,,,,F",  //9
				"FFFFFFFFFFFFFFFFFFFF",  //10
			}
		));
		// 11×20 grid with two two-wide 'F' pillars: columns 14–15 in rows 1–6 and columns 4–5 in
		// rows 4–9. Commas reach the left edge in rows 6–9 and the right edge in rows 1–2 and 7–9.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFF",  //0
				"F,,,,,,,,,,,,,FF,,,,",  //1
				"F,,,,,,,,,,,,,FF,,,,",  //2
				"F,,,,,,,,,,,,,FF,,,F",  //3
				"F,,,FF,,,,,,,,FF,,,F",  //4
				"F,,,FF,,,,,,,,FF,,,F",  //5
				",,,,FF,,,,,,,,FF,,,F",  //6
				",,,,FF,,,,,,,,,,,,,,",  //7
				",,,,FF,,,,,,,,,,,,,,",  //8
				",,,,FF,,,,,,,,,,,,,,",  //9
				"FFFFFFFFFFFFFFFFFFFF",  //10
			}
		));
		// 6×20 grid: row 1 has 'F' at both ends, and rows 2–4 are commas across the full width.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFF",  //0
				"F,,,,,,,,,,,,,,,,,,F",  //1
				",,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,,,,,,,,,,,,",  //4
				"FFFFFFFFFFFFFFFFFFFF",  //5
			}
		));
		// 6×27 grid: rows 1–3 are commas edge to edge, and row 4 closes both ends with 'F'.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF",  //0
				",,,,,,,,,,,,,,,,,,,,,,,,,,,",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,,,F",  //4
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF",  //5
			}
		));
		// 9×27 grid split by row 4, which is solid 'F' except commas at columns 14–17. That gap is
		// the only comma link between the upper band, open on the right, and the lower band, open
		// on the left.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"FFFFFFFFFFFFFF,,,,FFFFFFFFF",  //4
				",,,,,,,,,,,,,,,,,,,,,,,,,,F",  //5
				",,,,,,,,,,,,,,,,,,,,,,,,,,F",  //6
				",,,,,,,,,,,,,,,,,,,,,,,,,,F",  //7
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF",  //8
			}
		));
		// 7×34 grid. Columns 27–33 of the top and bottom rows are spaces, and rows 1 and 5 carry
		// 'F' there. Rows 2–4 are commas edge to edge, and the left edge has commas only in rows
		// 1–3.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF       ",  //0
				",,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFF",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFF",  //5
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF       ",  //6
			}
		));
		// 8×34 grid with 'F' pillars at columns 16–17 (rows 1–3) and columns 8–9 (rows 3–6). The
		// bottom row puts seven 'C' at columns 27–33, where the previous entry has spaces.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFFFFF       ",  //0
				"F,,,,,,,,,,,,,,,FF,,,,,,,,FFFFFFFF",  //1
				"F,,,,,,,,,,,,,,,FF,,,,,,,,,,,,,,,,",  //2
				"F,,,,,,,FF,,,,,,FF,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,F",  //5
				",,,,,,,,FF,,,,,,,,,,,,,,,,FFFFFFFF",  //6
				"FFFFFFFFFFFFFFFFFFFFFFFFFFFCCCCCCC",  //7
			}
		));
		// 7×43 grid with comma gaps in the outer rows: columns 15–19 in the top row and 21–25 in
		// the bottom row. Columns 27–42 of both rows are 'C', and rows 2–4 reach the right edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFF,,,,,FFFFFFFCCCCCCCCCCCCCCCC",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",  //5
				"FFFFFFFFFFFFFFFFFFFFF,,,,,FCCCCCCCCCCCCCCCC",  //6
			}
		));
		// 7×43 grid. The top row opens at columns 6–10 and the bottom row at columns 34–41. A
		// pillar sits at columns 11–12 in rows 3–5, and rows 3–5 also reach the left edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFF,,,,,FFFFFFFFFFFFFFFFCCCCCCCCCCCCCCCC",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",  //2
				",,,,,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",  //3
				",,,,,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",  //4
				",,,,,,,,,,,FF,,,,,,,,,,,,,FFFFFFFF,,,,,,,,F",  //5
				"FFFFFFFFFFFFFFFFFFFFFFFFFFFCCCCCCC,,,,,,,,F",  //6
			}
		));
		// 7×24 grid, the first to use lowercase 'f'. It ends the 'F' run at column 18 in row 4 and
		// at column 19 in row 5, so the edge with the commas steps one column per row. The top row
		// opens at columns 1–10.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,,FFFFFFFFFFFFF",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"FFFFFFFFFFFFFFFFFFf,,,,,",  //4
				"FFFFFFFFFFFFFFFFFFFf,,,,",  //5
				"FFFFFFFFFFFFFFFFFFFFFFFF",  //6
			}
		));
		// 10×24 grid: rows 1–3 are full-width commas, and a two-wide comma channel at columns 5–6
		// runs from row 4 down to the bottom edge. It reuses the 'f' step at columns 18–19.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFF",  //0
				",,,,,,,,,,,,,,,,,,,,,,,,",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"FFFFF,,FFFFFFFFFFFf,,,,,",  //4
				"FFFFF,,FFFFFFFFFFFFf,,,,",  //5
				"FFFFF,,FFFFFFFFFFFFFFFFF",  //6
				"FFFFF,,FFFFFFFFFFFFFFFFF",  //7
				"FFFFF,,FFFFFFFFFFFFFFFFF",  //8
				"FFFFF,,FFFFFFFFFFFFFFFFF",  //9
			}
		));
		// Same rows 4–5 as the previous entry, but column 23 is 'F' in rows 1–5. Rows 6–9 widen
		// the channel to columns 5–15 down to the bottom edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFF",  //0
				",,,,,,,,,,,,,,,,,,,,,,,F",  //1
				",,,,,,,,,,,,,,,,,,,,,,,F",  //2
				",,,,,,,,,,,,,,,,,,,,,,,F",  //3
				"FFFFF,,FFFFFFFFFFFf,,,,F",  //4
				"FFFFF,,FFFFFFFFFFFFf,,,F",  //5
				"FFFFF,,,,,,,,,,,FFFFFFFF",  //6
				"FFFFF,,,,,,,,,,,FFFFFFFF",  //7
				"FFFFF,,,,,,,,,,,FFFFFFFF",  //8
				"FFFFF,,,,,,,,,,,FFFFFFFF",  //9
			}
		));
		// 9×24 grid that opens through the top row at columns 1–22 and through the bottom row at
		// columns 20–22, after the 'f' step in rows 6–7.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,F",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,F",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,F",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,F",  //8
			}
		));
		// The first 24 columns of row 0 match the previous entry, and 11 'C' fill the rest. Rows
		// 2–4 run on to the right edge at column 34. Column 23 of row 1 is 'C' where row 0 has
		// 'F'.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,,,,,,,,,,,,,,FCCCCCCCCCCC",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,CCCCCCCCCCCC",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFF",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,FCCCCCCCCCCC",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,FCCCCCCCCCCC",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,FCCCCCCCCCCC",  //8
			}
		));
		// 12×25 grid whose top row is all 'C'. Rows 1–5 reach the left edge, and a channel near
		// columns 20–23 runs down through rows 8–11 to the bottom edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCCCCCCCCCCCCCCCCCCCCCC",  //0
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //3
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //4
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,,F",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,,F",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,FF",  //8
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //9
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //10
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //11
			}
		));
		// 13×25 grid with a 'C' block at columns 3–5 in rows 6–8. Rows 9–12 reach the left edge,
		// and row 10 has an 'f' at column 22 beside the right-hand 'F'.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFFF",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //5
				"FFFCCCFFFFFFFFFFFFf,,,,,,",  //6
				"FFFCCCFFFFFFFFFFFFFf,,,,,",  //7
				"FFFCCCFFFFFFFFFFFFFF,,,FF",  //8
				",,,,,,,,,,,,,,,,,,,,,,,FF",  //9
				",,,,,,,,,,,,,,,,,,,,,,fFF",  //10
				",,,,,,,,,,,,,,,,,,,,,,FFF",  //11
				",,,,,,,,,,,,,,,,,,,,,,FFF",  //12
			}
		));
		// 15×25 grid: column 0 is 'C' in rows 0–5, and row 0 is open at columns 1–23. The channel
		// below row 6 narrows to columns 21–23 in rows 8 and 11.
		templates_Open.Add(new RoomTemplate(new string[]{
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //0
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //1
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //2
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //3
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //4
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,,F",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,,F",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,FF",  //8
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //9
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //10
				"FFFFFFFFFFFFFFFFFFFFF,,,F",  //11
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //12
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //13
				"FFFFFFFFFFFFFFFFFFFF,,,,F",  //14
			}
		));
		// 16×25 grid with 'C' along the top row (columns 0–23) and down column 24 in rows 10–15.
		// Rows 3–8 reach the right edge, and rows 9–11 reach the left.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCCCCCCCCCCCCCCCCCCCCCF",  //0
				"C,,,,,,,,,,,,,,,,,,,,,,,F",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,,,",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,,,",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,,,",  //8
				",,,,,,,,,,,,,,,,,,,,,,,FF",  //9
				",,,,,,,,,,,,,,,,,,,,,,,,C",  //10
				",,,,,,,,,,,,,,,,,,,,,,,,C",  //11
				"FFFFFFFFFFFFFFFFFFFFF,,,C",  //12
				"FFFFFFFFFFFFFFFFFFFF,,,,C",  //13
				"FFFFFFFFFFFFFFFFFFFF,,,,C",  //14
				"FFFFFFFFFFFFFFFFFFFF,,,,C",  //15
			}
		));
		// 21×25 grid whose first six rows are entirely commas. A two-wide 'C' column at columns
		// 6–7 runs from row 6 to the bottom, beside the long channel near columns 20–23.
		templates_Open.Add(new RoomTemplate(new string[]{
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //0
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,,,,,,,,,,,,,,,,,,",  //5
				"FFFFFFCCFFFFFFFFFFf,,,,,,",  //6
				"FFFFFFCCFFFFFFFFFFFf,,,,,",  //7
				"FFFFFFCCFFFFFFFFFFFF,,,FF",  //8
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //9
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //10
				"FFFFFFCCFFFFFFFFFFFFF,,,F",  //11
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //12
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //13
				"FFFFFFCCFFFFFFFFFFFF,,,FF",  //14
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //15
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //16
				"FFFFFFCCFFFFFFFFFFFFF,,,F",  //17
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //18
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //19
				"FFFFFFCCFFFFFFFFFFFF,,,,F",  //20
			}
		));
		// 21×25 grid with a 'C' shape at columns 1–5 in rows 6–13. Rows 14–16 reach the left edge,
		// with 'f' at column 22 in row 15 and column 21 in row 16. Row 20 opens the bottom at
		// columns 19–24.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFFFFFFFFFFFF",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,F",  //1
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //3
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //4
				",,,,,,,,,,,,,,,,,,,,,,,,F",  //5
				"FCFFFFFFFFFFFFFFFFf,,,,,F",  //6
				"FCFFFFFFFFFFFFFFFFFf,,,,F",  //7
				"FCFFFFFFFFFFFFFFFFFF,,,FF",  //8
				"FCCCCCFFFFFFFFFFFFFF,,,,F",  //9
				"FCCCCCFFFFFFFFFFFFFF,,,,F",  //10
				"FCCCCCFFFFFFFFFFFFFFF,,,F",  //11
				"FFFFFCFFFFFFFFFFFFFF,,,,F",  //12
				"FFFFFCFFFFFFFFFFFFFF,,,,F",  //13
				",,,,,,,,,,,,,,,,,,,,,,,FF",  //14
				",,,,,,,,,,,,,,,,,,,,,,fFF",  //15
				",,,,,,,,,,,,,,,,,,,,,fFFF",  //16
				"F,,,,,,,,,,,,,,,,,,,FFFFF",  //17
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //18
				"F,,,,,,,,,,,,,,,,,,,,,,,,",  //19
				"FFFFFFFFFFFFFFFFFFF,,,,,,",  //20
			}
		));
		// 22×39 grid. Columns 25–38 hold 'C' blocks in rows 0–3 and 11–13 and spaces in rows 4–10
		// and 14–16. Rows 18–20 run commas out to the right edge, and row 0 is open at columns
		// 0–23.
		templates_Open.Add(new RoomTemplate(new string[]{
				",,,,,,,,,,,,,,,,,,,,,,,,FCCCCCCCCCCCCCC",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,FCCCCCCCCCCCCCC",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,FCCCCCCCCCCCCCC",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,FCCCCCCCCCCCCCC",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,,F              ",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,,F              ",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,FF              ",  //8
				"FFFFFFFFFFFFFFFFFFFF,,,,F              ",  //9
				"FFFFFFFFFFFFFFFFFFFF,,,,F              ",  //10
				"FFFFFFFFFFFFFFFFFFFFF,,,FCCCCCCCCCCCCCC",  //11
				"FFFFFFFFFFFFFFFFFFFF,,,,FCCCCCCCCCCCCCC",  //12
				"FFFFFFFFFFFFFFFFFFFF,,,,FCCCCCCCCCCCCCC",  //13
				"FFFFFFFFFFFFFFFFFFFF,,,FF              ",  //14
				"FFFFFFFFFFFFFFFFFFFF,,,,F              ",  //15
				"FFFFFFFFFFFFFFFFFFFF,,,,F              ",  //16
				"FFFFFFFFFFFFFFFFFFFFF,,,FFFFFFFFFFFFFFF",  //17
				"FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,,",  //18
				"FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,,",  //19
				"FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,,",  //20
				"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF",  //21
			}
		));
		// Same width and last five rows as the previous entry. On the right, single 'C' rows sit
		// at rows 4, 9 and 12, and rows 13–16 reach the left edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //0
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //1
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //2
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //3
				"F,,,,,,,,,,,,,,,,,,,,,,,FCCCCCCCCCCCCCC",  //4
				"F,,,,,,,,,,,,,,,,,,,,,,,F              ",  //5
				"FFFFFFFFFFFFFFFFFFf,,,,,F              ",  //6
				"FFFFFFFFFFFFFFFFFFFf,,,,F              ",  //7
				"FFFFFFFFFFFFFFFFFFFF,,,FF              ",  //8
				"FFFFFFFFFFFFFFFFFFFF,,,,FCCCCCCCCCCCCCC",  //9
				"FFFFFFFFFFFFFFFFFFFF,,,,F              ",  //10
				"FFFFFFFFFFFFFFFFFFFFF,,,F              ",  //11
				"FFFFFFFFFFFFFFFFFFFF,,,,FCCCCCCCCCCCCCC",  //12
				",,,,,,,,,,,,,,,,,,,,,,,,F              ",  //13
				",,,,,,,,,,,,,,,,,,,,,,,FF              ",  //14
				",,,,,,,,,,,,,,,,,,,,,,,,F              ",  //15
				",,,,,,,,,,,,,,,,,,,,,,,,F              ",  //16
				"FFFFFFFFFFFFFFFFFFFFF,,,FFFFFFFFFFFFFFF",  //17
				"FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,,",  //18
				"FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,,",  //19
				"FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,,",  //20
				"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF",  //21
			}
		));
		// 11×15 grid with 'C' at columns 0–2 of row 4 and a diagonal of 'f' at columns 7, 6 and 5
		// in rows 7–9. The bottom row opens at columns 2–4.
		templates_Open.Add(new RoomTemplate(new string[]{
				",,,,FFFFFFFFFFF",  //0
				",,,,,,,,,,FFFFF",  //1
				",,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,",  //3
				"CCCFF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				"FF,,,,,fFFFFFFF",  //7
				"FF,,,,fFFFFFFFF",  //8
				"FF,,,fFFFFFFFFF",  //9
				"FF,,,FFFFFFFFFF",  //10
			}
		));
		// Columns 0–3 of rows 0–5 are spaces. The top row opens at columns 5–9, and rows 7–10 add
		// a second opening at columns 12–14 beside the 'f' diagonal.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    F,,,,,FFFFF",  //0
				"    F,,,,,FFFFF",  //1
				"    F,,,,,,,,,,",  //2
				"   FF,,,,,,,,,,",  //3
				"   FF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				"FF,,,,,fFFFF,,,",  //7
				"FF,,,,fFFFFF,,,",  //8
				"FF,,,fFFFFFF,,,",  //9
				"FF,,,FFFFFFF,,,",  //10
			}
		));
		// Column 0 is 'C' in rows 0–5, and rows 7–10 reach the left edge under the 'f' diagonal.
		templates_Open.Add(new RoomTemplate(new string[]{
				"C   F,,,FFFFFFF",  //0
				"C   F,,,FFFFFFF",  //1
				"C   F,,,FF,,,,,",  //2
				"C  FF,,,FF,,,,,",  //3
				"C  FF,,,,,,,,,,",  //4
				"C  FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				",,,,,,,fFFFFFFF",  //7
				",,,,,,fFFFFFFFF",  //8
				",,,,,fFFFFFFFFF",  //9
				",,,,,FFFFFFFFFF",  //10
			}
		));
		// 12×15 grid with 'C' at columns 0–3 of row 0. The 'f' diagonal runs over four rows,
		// columns 8 down to 5, with commas to the left edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,FFFFF",  //0
				"    F,,,,,FFFFF",  //1
				"    F,,,,,,,,,,",  //2
				"   FF,,,,,,,,,,",  //3
				"   FF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				",,,,,,,,fFFFFFF",  //7
				",,,,,,,fFFFFFFF",  //8
				",,,,,,fFFFFFFFF",  //9
				",,,,,fFFFFFFFFF",  //10
				",,,,,FFFFFFFFFF",  //11
			}
		));
		// 13×15 grid that opens through the top row at columns 10–14. It has 'C' runs in rows 2–3
		// and an 'f' diagonal from column 9 to column 5 over rows 7–11.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    FFFFFF,,,,,",  //0
				"    F,,,,,,,,,,",  //1
				"CCCCF,,,,,,,,,,",  //2
				"CCCFF,,,,,,,,,,",  //3
				"   FF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				",,,,,,,,,fFFFFF",  //7
				",,,,,,,,fFFFFFF",  //8
				",,,,,,,fFFFFFFF",  //9
				",,,,,,fFFFFFFFF",  //10
				",,,,,fFFFFFFFFF",  //11
				",,,,,FFFFFFFFFF",  //12
			}
		));
		// 16×15 grid without 'C'. Rows 1–3 reach the left edge, rows 6–9 have 'F' at columns 0–3,
		// and rows 10–15 repeat the five-step 'f' diagonal.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFFF",  //0
				",,,,,,,,,,FFFFF",  //1
				",,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,",  //3
				"FFFFF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				"FFFF,,,,,,,,,,,",  //7
				"FFFF,,,,,,,,,,,",  //8
				"FFFF,,,,,,,,,,,",  //9
				",,,,,,,,,fFFFFF",  //10
				",,,,,,,,fFFFFFF",  //11
				",,,,,,,fFFFFFFF",  //12
				",,,,,,fFFFFFFFF",  //13
				",,,,,fFFFFFFFFF",  //14
				",,,,,FFFFFFFFFF",  //15
			}
		));
		// 'C' fills columns 0–3 of rows 0–2. Rows 10–15 keep an extra comma strip at columns 12–14
		// down to the bottom edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,FFFFF",  //0
				"CCCCF,,,,,FFFFF",  //1
				"CCCCF,,,,,,,,,,",  //2
				"   FF,,,,,,,,,,",  //3
				"   FF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				"FFFF,,,,,,,,,,,",  //7
				"FFFF,,,,,,,,,,,",  //8
				"FFFF,,,,,,,,,,,",  //9
				",,,,,,,,,fFF,,,",  //10
				",,,,,,,,fFFF,,,",  //11
				",,,,,,,fFFFF,,,",  //12
				",,,,,,fFFFFF,,,",  //13
				",,,,,fFFFFFF,,,",  //14
				",,,,,FFFFFFF,,,",  //15
			}
		));
		// Two 'C' at columns 0–1 in rows 0–1, with the top row open at columns 5–14. Rows 5–6
		// split the upper area with 'F' from column 8, and rows 10–15 start with 'F' at columns
		// 0–1 and have commas at columns 12–14.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CC  F,,,,,,,,,,",  //0
				"CC  F,,,,,,,,,,",  //1
				"    F,,,,,,,,,,",  //2
				"   FF,,,,,,,,,,",  //3
				"   FF,,,,,,,,,,",  //4
				"   FF,,,FFFFFFF",  //5
				"FFFF,,,,FFFFFFF",  //6
				"FFFF,,,,,,,,,,,",  //7
				"FFFF,,,,,,,,,,,",  //8
				"FFFF,,,,,,,,,,,",  //9
				"FF,,,,,,,fFF,,,",  //10
				"FF,,,,,,fFFF,,,",  //11
				"FF,,,,,fFFFF,,,",  //12
				"FF,,,,fFFFFF,,,",  //13
				"FF,,,fFFFFFF,,,",  //14
				"FF,,,FFFFFFF,,,",  //15
			}
		));
		// 16×27 grid with single 'C' at columns 19 and 25 in rows 0–2 and 8–15. Rows 4–6 run
		// commas to the right edge between 'F' rows 3 and 7.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    F,,,,,FFFFF    C     C ",  //0
				"    F,,,,,FFFFF    C     C ",  //1
				"    F,,,,,,,,,F    C     C ",  //2
				"   FF,,,,,,,,,FFFFFFFFFFFFF",  //3
				"   FF,,,,,,,,,,,,,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,,,,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,,,,,,,,,,,,,",  //6
				"FFFF,,,,,,,,,,FFFFFFFFFFFFF",  //7
				"FFFF,,,,,,,,,,F    C     C ",  //8
				"FFFF,,,,,,,,,,F    C     C ",  //9
				",,,,,,,,,fFFFFF    C     C ",  //10
				",,,,,,,,fFFFFFF    C     C ",  //11
				",,,,,,,fFFFFFFF    C     C ",  //12
				",,,,,,fFFFFFFFF    C     C ",  //13
				",,,,,fFFFFFFFFF    C     C ",  //14
				",,,,,FFFFFFFFFF    C     C ",  //15
			}
		));
		// Same left part as the previous entry, plus an 'F' pair at columns 19–20 in row 4. On the
		// right, column 26 is 'C', and rows 11 and 15 are 'C' across columns 15–26.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    F,,,,,FFFFF            ",  //0
				"    F,,,,,FFFFF            ",  //1
				"    F,,,,,,,,,F            ",  //2
				"   FF,,,,,,,,,FFFFFFFFFFFFF",  //3
				"   FF,,,,,,,,,,,,,,FF,,,,,,",  //4
				"   FF,,,,,,,,,,,,,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,,,,,,,,,,,,,",  //6
				"FFFF,,,,,,,,,,FFFFFFFFFFFFF",  //7
				"FFFF,,,,,,,,,,F           C",  //8
				"FFFF,,,,,,,,,,F           C",  //9
				",,,,,,,,,fFFFFF           C",  //10
				",,,,,,,,fFFFFFFCCCCCCCCCCCC",  //11
				",,,,,,,fFFFFFFF           C",  //12
				",,,,,,fFFFFFFFF           C",  //13
				",,,,,fFFFFFFFFF           C",  //14
				",,,,,FFFFFFFFFFCCCCCCCCCCCC",  //15
			}
		));
		// Rows 4–5 are 'F' at columns 3–11 with commas from column 12 to the right edge. The top
		// row is open at columns 5–13, and 'C' runs appear in rows 0, 1, 10 and 13.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,,,,,F            ",  //0
				"    F,,,,,,,,,FCCCCCCCCCCCC",  //1
				"    F,,,,,,,,,F            ",  //2
				"   FF,,,,,,,,,FFFFFFFFFFFFF",  //3
				"   FFFFFFFFF,,,,,,,,,,,,,,,",  //4
				"   FFFFFFFFF,,,,,,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,,,,,,,,,,,,,",  //6
				"FFFF,,,,,,,,,,FFFFFFFFFFFFF",  //7
				"FFFF,,,,,,,,,,F            ",  //8
				"FFFF,,,,,,,,,,F            ",  //9
				",,,,,,,,,fFFFFFCCCCCCCCCC  ",  //10
				",,,,,,,,fFFFFFF            ",  //11
				",,,,,,,fFFFFFFF            ",  //12
				",,,,,,fFFFFFFFF  CCCCCCCCCC",  //13
				",,,,,fFFFFFFFFF            ",  //14
				",,,,,FFFFFFFFFF            ",  //15
			}
		));
		// 10×15 grid: rows 7–8 are full-width commas, and row 9 is all 'F'.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    FFFFFFFFFFF",  //0
				"    F,,,,,FFFFF",  //1
				"    F,,,,,,,,,,",  //2
				"CCCFF,,,,,,,,,,",  //3
				"   FF,,,,,,,,,,",  //4
				"   FF,,,,,,,,,,",  //5
				"FFFF,,,,,,,,,,,",  //6
				",,,,,,,,,,,,,,,",  //7
				",,,,,,,,,,,,,,,",  //8
				"FFFFFFFFFFFFFFF",  //9
			}
		));
		// 6×15 grid: row 1 opens at columns 5–9 into full-width comma rows 2–4.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    FFFFFFFFFFF",  //0
				"FFFFF,,,,,FFFFF",  //1
				",,,,,,,,,,,,,,,",  //2
				",,,,,,,,,,,,,,,",  //3
				",,,,,,,,,,,,,,,",  //4
				"FFFFFFFFFFFFFFF",  //5
			}
		));
		// 11×15 grid with 'C' at columns 0–3 in rows 0, 2 and 4 and a top opening at columns 5–9.
		// Rows 7–9 reach the left edge, and column 14 is 'F'.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,FFFFF",  //0
				"    F,,,,,FFFFF",  //1
				"CCCCF,,,,,,,,,,",  //2
				"    F,,,,,,,,,,",  //3
				"CCCCF,,,,,,,,,,",  //4
				"    F,,,,,FFFFF",  //5
				"FFFFF,,,,,FFFFF",  //6
				",,,,,,,,,,,,,,F",  //7
				",,,,,,,,,,,,,,F",  //8
				",,,,,,,,,,,,,,F",  //9
				"FFFFFFFFFFFFFFF",  //10
			}
		));
		// Column 1 is 'C' in rows 0–5. The comma band narrows to columns 5–7 in row 3 and to
		// columns 7–9 in row 6 before full-width rows 7–10, which also open the bottom edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				" C  F,,,,,FFFFF",  //0
				" C  F,,,,,FFFFF",  //1
				" C  F,,,,,FFFFF",  //2
				" C  F,,,FFFFFFF",  //3
				" C  F,,,,,FFFFF",  //4
				" C  F,,,,,FFFFF",  //5
				"FFFFFFF,,,FFFFF",  //6
				",,,,,,,,,,,,,,,",  //7
				",,,,,,,,,,,,,,,",  //8
				",,,,,,,,,,,,,,,",  //9
				",,,,,,,,,,,,,,,",  //10
			}
		));
		// Rows 1–5 match the previous entry except for the 'C' column. Rows 7–9 are closed by 'F'
		// at column 14, and only row 10 is comma edge to edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,FFFFF",  //0
				"    F,,,,,FFFFF",  //1
				"    F,,,,,FFFFF",  //2
				"    F,,,FFFFFFF",  //3
				"    F,,,,,FFFFF",  //4
				"    F,,,,,FFFFF",  //5
				"    FFF,,,FFFFF",  //6
				"FFFFF,,,,,,,,,F",  //7
				"FFFF,,,,,,,,,,F",  //8
				"FFFF,,,,,,,,,,F",  //9
				",,,,,,,,,,,,,,,",  //10
			}
		));
		// Adds a two-wide channel at columns 12–13 from row 0 to row 6, so the top row opens only
		// there. The last four rows match the previous entry.
		templates_Open.Add(new RoomTemplate(new string[]{
				"    FFFFFFFF,,F",  //0
				"    F,,,,,FF,,F",  //1
				"CCCCF,,,,,FF,,F",  //2
				"    F,,,FFFF,,F",  //3
				"    F,,,,,FF,,F",  //4
				"    F,,,,,FF,,F",  //5
				"    FFF,,,FF,,F",  //6
				"FFFFF,,,,,,,,,F",  //7
				"FFFF,,,,,,,,,,F",  //8
				"FFFF,,,,,,,,,,F",  //9
				",,,,,,,,,,,,,,,",  //10
			}
		));
		// 17×15 grid where column 4 is 'C' in rows 1–5. Rows 6–12 repeat the narrowing band,
		// column 14 is 'C' in rows 13–15, and the bottom row is commas.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,FFFFF",  //0
				"    C,,,,,FFFFF",  //1
				"    C,,,,,FFFFF",  //2
				"    C,,,FFFFFFF",  //3
				"    C,,,,,FFFFF",  //4
				"CCCCC,,,,,FFFFF",  //5
				"    FFF,,,,,,,,",  //6
				"    F,,,,,,,,,,",  //7
				"    F,,,,,,,,,,",  //8
				"    F,,,FFFFFFF",  //9
				"    F,,,,,FFFFF",  //10
				"    F,,,,,FFFFF",  //11
				"    FFF,,,FFFFF",  //12
				"FFFFF,,,,,,,,,C",  //13
				"FFFF,,,,,,,,,,C",  //14
				"FFFF,,,,,,,,,,C",  //15
				",,,,,,,,,,,,,,,",  //16
			}
		));
		// 23×15 grid with 'C' blocks at columns 0–3 in rows 0–2, 8–10 and 14. Rows 0–2 and 6–8
		// reach the right edge, and rows 19–21 are full width above a closing 'F' row.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCCCF,,,,,,,,,,",  //0
				"CCCCF,,,,,,,,,,",  //1
				"CCCCF,,,,,,,,,,",  //2
				"    F,,,FFFFFFF",  //3
				"    F,,,,,FFFFF",  //4
				"    F,,,,,FFFFF",  //5
				"    FFF,,,,,,,,",  //6
				"    F,,,,,,,,,,",  //7
				"CCCCF,,,,,,,,,,",  //8
				"CCCCF,,,FFFFFFF",  //9
				"CCCCF,,,,,FFFFF",  //10
				"    F,,,,,FFFFF",  //11
				"    FFF,,,FFFFF",  //12
				"    F,,,,,FFFFF",  //13
				"CCCCF,,,,,FFFFF",  //14
				"    F,,,FFFFFFF",  //15
				"    F,,,,,FFFFF",  //16
				"    F,,,,,FFFFF",  //17
				"FFFFFFF,,,FFFFF",  //18
				",,,,,,,,,,,,,,,",  //19
				",,,,,,,,,,,,,,,",  //20
				",,,,,,,,,,,,,,,",  //21
				"FFFFFFFFFFFFFFF",  //22
			}
		));
		// 10×20 grid with stepped 'F' corners that narrow from six wide in rows 0–1 to two wide in
		// row 5. The outer corners are 'C', the top opens at columns 6–13, and rows 6–8 are full
		// width.
		templates_Open.Add(new RoomTemplate(new string[]{
				"CCFFFF,,,,,,,,FFFFCC",  //0
				"CFFFFF,,,,,,,,FFFFFC",  //1
				"FFFFF,,,,,,,,,,FFFFF",  //2
				"FFFF,,,,,,,,,,,,FFFF",  //3
				"FFF,,,,,,,,,,,,,,FFF",  //4
				"FF,,,,,,,,,,,,,,,,FF",  //5
				",,,,,,,,,,,,,,,,,,,,",  //6
				",,,,,,,,,,,,,,,,,,,,",  //7
				",,,,,,,,,,,,,,,,,,,,",  //8
				"FFFFFFFFFFFFFFFFFFFF",  //9
			}
		));
		// Same stepped corners with spaces instead of 'C'. A central 'F' mound in rows 5–6
		// continues as a single 'F' at column 10 in rows 7–10, splitting the bottom opening at
		// columns 5–14.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,,,FFFF  ",  //0
				" FFFFF,,,,,,,,FFFFF ",  //1
				"FFFFF,,,,,,,,,,FFFFF",  //2
				"FFFF,,,,,,,,,,,,FFFF",  //3
				"FFF,,,,,,,,,,,,,,FFF",  //4
				"FF,,,,,,,FFF,,,,,,FF",  //5
				",,,,,,,,FFFFF,,,,,,,",  //6
				",,,,,,,,,,F,,,,,,,,,",  //7
				",,,,,,,,,,F,,,,,,,,,",  //8
				"FFFFF,,,,,F,,,,FFFFF",  //9
				"FFFFF,,,,,F,,,,FFFFF",  //10
			}
		));
		// Column 10 is 'C' in rows 0–6, flanked by 'F' at columns 9 and 11. Rows 7–8 are full
		// width, and rows 9–10 have 'F' at columns 0–3 and 16–19.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,FCF,,FFFF  ",  //0
				" FFFFF,,,FCF,,FFFFF ",  //1
				"FFFFF,,,,FCF,,,FFFFF",  //2
				"FFFF,,,,,FCF,,,,FFFF",  //3
				"FFF,,,,,,FCF,,,,,FFF",  //4
				"FF,,,,,FFFCFFF,,,,FF",  //5
				",,,,,,FFFFCFFFF,,,,,",  //6
				",,,,,,,,,,,,,,,,,,,,",  //7
				",,,,,,,,,,,,,,,,,,,,",  //8
				"FFFF,,,,,,,,,,,,FFFF",  //9
				"FFFF,,,,,,,,,,,,FFFF",  //10
			}
		));
		// Matches index 43 (the entry with a single 'F' at column 10 in rows 7–10), except that
		// column 10 in rows 7–10 holds 'H' instead of 'F'.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,,,FFFF  ",  //0
				" FFFFF,,,,,,,,FFFFF ",  //1
				"FFFFF,,,,,,,,,,FFFFF",  //2
				"FFFF,,,,,,,,,,,,FFFF",  //3
				"FFF,,,,,,,,,,,,,,FFF",  //4
				"FF,,,,,,,FFF,,,,,,FF",  //5
				",,,,,,,,FFFFF,,,,,,,",  //6
				",,,,,,,,,,H,,,,,,,,,",  //7
				",,,,,,,,,,H,,,,,,,,,",  //8
				"FFFFF,,,,,H,,,,FFFFF",  //9
				"FFFFF,,,,,H,,,,FFFFF",  //10
			}
		));
		// 11×20 grid: rows 2–4 reach the right edge, rows 5–6 are 'F' on the right from columns 9
		// and 8, and rows 7–9 reach the right edge again above a closing 'F' row.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFFF,,,,,,,FFFF  ",  //0
				" FFFFF,,,,,,,,FFFFFF",  //1
				"FFFFF,,,,,,,,,,,,,,,",  //2
				"FFFF,,,,,,,,,,,,,,,,",  //3
				"FFF,,,,,,,,,,,,,,,,,",  //4
				"FF,,,,,,,FFFFFFFFFFF",  //5
				",,,,,,,,FFFFFFFFFFFF",  //6
				",,,,,,,,,,,,,,,,,,,,",  //7
				",,,,,,,,,,,,,,,,,,,,",  //8
				"FFFFF,,,,,,,,,,,,,,,",  //9
				"FFFFFFFFFFFFFFFFFFFF",  //10
			}
		));
		// 7×20 grid: rows 3–5 are open at both side edges around a mound at columns 9–11 (row 4)
		// and 8–12 (row 5).
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,,,FFFF  ",  //0
				" FFFFF,,,,,,,,FFFFF ",  //1
				"FFF,,,,,,,,,,,,,,FFF",  //2
				",,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,FFF,,,,,,,,",  //4
				",,,,,,,,FFFFF,,,,,,,",  //5
				"FFFFFFFFFFFFFFFFFFFF",  //6
			}
		));
		// 8×20 grid with a top opening at columns 6–11 and an 'F' pair at columns 12–13 in rows
		// 2–3. Rows 4–6 are full width.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,FFFFFF  ",  //0
				" FFFFF,,,,,,FFFFFFF ",  //1
				"FFF,,,,,,,,,FF,,,FFF",  //2
				",,,,,,,,,,,,FF,,,FFF",  //3
				",,,,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,,,,,,,,,,,,,",  //5
				",,,,,,,,,,,,,,,,,,,,",  //6
				"FFFFFFFFFFFFFFFFFFFF",  //7
			}
		));
		// Same as the previous entry except that rows 4–6 add an 'F' pair at columns 7–8.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,FFFFFF  ",  //0
				" FFFFF,,,,,,FFFFFFF ",  //1
				"FFF,,,,,,,,,FF,,,FFF",  //2
				",,,,,,,,,,,,FF,,,FFF",  //3
				",,,,,,,FF,,,,,,,,,,,",  //4
				",,,,,,,FF,,,,,,,,,,,",  //5
				",,,,,,,FF,,,,,,,,,,,",  //6
				"FFFFFFFFFFFFFFFFFFFF",  //7
			}
		));
		// The first 20 columns match the 7×20 entry with the mound. Columns 20–28 add a second
		// pocket, open in rows 1–2, that joins the full-width row 3.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,,,FFFF  FFFFFF   ",  //0
				" FFFFF,,,,,,,,FFFFF F,,,,FF  ",  //1
				"FFF,,,,,,,,,,,,,,FFFF,,,,,FFF",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,FFF,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,FFFFF,,,,,,,,,,,,,,,,",  //5
				"FFFFFFFFFFFFFFFFFFFFFFFFFFFFF",  //6
			}
		));
		// 7×29 grid whose top row is 'F' from column 2 to 25. Rows 3–6 reach both side edges, and
		// row 6 also leaves the bottom edge as commas except columns 8–12.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFFFFFFFFFFFFFFFFFFFFFF   ",  //0
				" FFFFF,,,,,,,,,,,,,,,,,,,FF  ",  //1
				"FFF,,,,,,,,,,,,,,,,,,,,,,,FFF",  //2
				",,,,,,,,,,,,,,,,,,,,,,,,,,,,,",  //3
				",,,,,,,,,FFF,,,,,,,,,,,,,,,,,",  //4
				",,,,,,,,FFFFF,,,,,,,,,,,,,,,,",  //5
				",,,,,,,,FFFFF,,,,,,,,,,,,,,,,",  //6
			}
		));
		// 7×29 grid with no comma anywhere in its outer rows or columns; every border cell is 'F'
		// or a space. Inside are pillars at columns 20–21 (rows 1–2) and columns 9–11 (rows 4–5).
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFFFFFFFFFFFFFFFFFFFFFF   ",  //0
				" FFFFF,,,,,,,,,,,,,,FF,,,FF  ",  //1
				"FFF,,,,,,,,,,,,,,,,,FF,,,,FFF",  //2
				"FF,,,,,,,,,,,,,,,,,,,,,,,,,,F",  //3
				"FF,,,,,,,FFF,,,,,,,,,,,,,,,,F",  //4
				"FF,,,,,,,FFF,,,,,,,,,,,,,,,,F",  //5
				"FFFFFFFFFFFFFFFFFFFFFFFFFFFFF",  //6
			}
		));
		// 9×20 grid: the top opens at columns 6–19, column 19 is comma in every row, and the
		// bottom row opens at columns 13–19.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,,,,,,,,,",  //0
				" FFFFF,,,,,,,,,,,,,,",  //1
				"FFF,,,,,,,,,,,,,,,,,",  //2
				"FFF,,,,,,,,,,,,,,,,,",  //3
				"FF,,,,,,,FFF,,,,,,,,",  //4
				"F,,,,,,,FFFFF,,,,,,,",  //5
				"F,,,,,,,FFFFF,,,,,,,",  //6
				"F,,,,,,,FFFFF,,,,,,,",  //7
				"FFFFFFFFFFFFF,,,,,,,",  //8
			}
		));
		// 9×28 grid that adds a shaft at columns 22–26 open through the top row. Rows 5–7 are open
		// at both side edges.
		templates_Open.Add(new RoomTemplate(new string[]{
				"  FFFF,,,,,,,,FFFF   F,,,,,F",  //0
				" FFFFF,,,,,,,,FFFFF  F,,,,,F",  //1
				"FFF,,,,,,,,,,,,,,FFF F,,,,,F",  //2
				"FFF,,,,,,,,,,,,,,FFF F,,,,,F",  //3
				"FF,,,,,,,FFF,,,,,,FFFF,,,,,F",  //4
				",,,,,,,,FFFFF,,,,,,,,,,,,,,,",  //5
				",,,,,,,,FFFFF,,,,,,,,,,,,,,,",  //6
				",,,,,,,,FFFFF,,,,,,,,,,,,,,,",  //7
				",,,,,,,,FFFFFFFFFFFFFFFFFFFF",  //8
			}
		));
		// 10×15 shaft, open at columns 1–9 in the top row. The 'f' at columns 2, 3 and 4 in rows
		// 4–6 shifts it right, so the bottom opening is at columns 5–11.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,F    ",  //0
				"F,,,,,,,,,FF   ",  //1
				"F,,,,,,,,,FF   ",  //2
				"F,,,,,,,,,FF   ",  //3
				"FFf,,,,,,,FFF  ",  //4
				"FFFf,,,,,,,FFF ",  //5
				"FFFFf,,,,,,,FFF",  //6
				" FFFF,,,,,,,FFF",  //7
				"  FFF,,,,,,,FFF",  //8
				"    F,,,,,,,FFF",  //9
			}
		));
		// Same as the previous entry except that an 'F' at column 7 in rows 4–9 splits the lower
		// shaft in two.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,F    ",  //0
				"F,,,,,,,,,FF   ",  //1
				"F,,,,,,,,,FF   ",  //2
				"F,,,,,,,,,FF   ",  //3
				"FFf,,,,F,,FFF  ",  //4
				"FFFf,,,F,,,FFF ",  //5
				"FFFFf,,F,,,,FFF",  //6
				" FFFF,,F,,,,FFF",  //7
				"  FFF,,F,,,,FFF",  //8
				"    F,,F,,,,FFF",  //9
			}
		));
		// 13×15 grid: rows 0–6 match the plain shaft, rows 7–11 run out to the right edge, and row
		// 12 narrows back to columns 5–11.
		templates_Open.Add(new RoomTemplate(new string[]{
				"F,,,,,,,,,F    ",  //0
				"F,,,,,,,,,FF   ",  //1
				"F,,,,,,,,,FF   ",  //2
				"F,,,,,,,,,FF   ",  //3
				"FFf,,,,,,,FFF  ",  //4
				"FFFf,,,,,,,FFF ",  //5
				"FFFFf,,,,,,,FFF",  //6
				" FFFF,,,,,,,,,,",  //7
				"  FFFF,,,,,,,,,",  //8
				"  FFF,,,,,,,,,,",  //9
				"  FFF,,,,,,,,,,",  //10
				"  FFF,,,,,,,,,,",  //11
				"    F,,,,,,,FFF",  //12
			}
		));
		// 17×15 grid with rows 0–3 open on the left. Rows 8 and 12 narrow the shaft, and rows
		// 13–16 open on the right.
		templates_Open.Add(new RoomTemplate(new string[]{
				",,,,,,,,,,F    ",  //0
				",,,,,,,,,,FF   ",  //1
				",,,,,,,,,,FF   ",  //2
				",,,,,,,,,,FF   ",  //3
				"FFf,,,,,,,FFF  ",  //4
				"FFFf,,,,,,,FFF ",  //5
				"FFFFf,,,,,,,FFF",  //6
				" FFFF,,,,,,,FFF",  //7
				"  FFFFF,,,,,FFF",  //8
				"  FFF,,,,,,,FFF",  //9
				"  FFF,,,,,,,FFF",  //10
				"  FFF,,,,,,,FFF",  //11
				"  FFF,,,,,FFFFF",  //12
				"  FFF,,,,,,,,,,",  //13
				"  FFF,,,,,,,,,,",  //14
				"  FFF,,,,,,,,,,",  //15
				"    F,,,,,,,,,,",  //16
			}
		));
		// 10×18 grid open at the top and left over columns 0–12. An 'f' diagonal at columns 5, 6
		// and 7 leads to rows 6–8, which reach the right edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				",,,,,,,,,,,,,F    ",  //0
				",,,,,,,,,,,,,FF   ",  //1
				",,,,,,,,,,,,,FF   ",  //2
				",,,,,,,,,,,,,FF   ",  //3
				"FFFFFf,,,,,,,FFF  ",  //4
				"FFFFFFf,,,,,,,FFFF",  //5
				"FFFFFFFf,,,,,,,,,,",  //6
				" FFFFFFF,,,,,,,,,,",  //7
				"  FFFFFF,,,,,,,,,,",  //8
				"    FFFFFFFFFFFFFF",  //9
			}
		));
		// 13×18 grid with a closed top row. Rows 1–6 reach the left edge, rows 9–11 the right
		// edge, and row 12 opens the bottom at columns 8–14.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFF    ",  //0
				",,,,,,,,,,,,,FF   ",  //1
				",,,,,,,,,,,,,FF   ",  //2
				",,,,,,,,,,,,,FF   ",  //3
				",,,,,,,,,,,,,FF   ",  //4
				",,,,,,,,,,,,,FF   ",  //5
				",,,,,,,,,,,,,FF   ",  //6
				"FFFFFf,,,,,,,FFF  ",  //7
				"FFFFFFf,,,,,,,FFFF",  //8
				"FFFFFFFf,,,,,,,,,,",  //9
				" FFFFFFF,,,,,,,,,,",  //10
				"  FFFFFF,,,,,,,,,,",  //11
				"    FFFF,,,,,,,FFF",  //12
			}
		));
		// Like the previous entry, but the 'f' steps are replaced by an 'F' pair at columns 5–6 in
		// rows 4–6, and the bottom row is closed.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFF    ",  //0
				",,,,,,,,,,,,,FF   ",  //1
				",,,,,,,,,,,,,FF   ",  //2
				",,,,,,,,,,,,,FF   ",  //3
				",,,,,FF,,,,,,FF   ",  //4
				",,,,,FF,,,,,,FF   ",  //5
				",,,,,FF,,,,,,FF   ",  //6
				"FFFFFFF,,,,,,FFF  ",  //7
				"FFFFFFFF,,,,,,FFFF",  //8
				"FFFFFFFF,,,,,,,,,,",  //9
				" FFFFFFF,,,,,,,,,,",  //10
				"  FFFFFF,,,,,,,,,,",  //11
				"    FFFFFFFFFFFFFF",  //12
			}
		));
		// 17×18 grid with 'C' at columns 15–17 in rows 3–4. An 'f' at column 12 in row 12 leads
		// into rows 13–15, which reach the left edge above a closing 'F' row.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFFFFFFFF    ",  //0
				",,,,,,,,,,,,,FF   ",  //1
				",,,,,,,,,,,,,FF   ",  //2
				",,,,,,,,,,,,,FFCCC",  //3
				",,,,,,,,,,,,,FFCCC",  //4
				",,,,,,,,,,,,,FF   ",  //5
				",,,,,,,,,,,,,FF   ",  //6
				"FFFFFf,,,,,,,FFF  ",  //7
				"FFFFFFf,,,,,,,FFFF",  //8
				"FFFFFFFf,,,,,,,,,,",  //9
				" FFFFFFF,,,,,,,,,,",  //10
				"  FFFFFF,,,,,,,,,,",  //11
				"FFFFFF,,,,,,fFFFFF",  //12
				",,,,,,,,,,,,FFF   ",  //13
				",,,,,,,,,,,,FFF   ",  //14
				",,,,,,,,,,,,FFF   ",  //15
				"FFFFFFFFFFFFFFF   ",  //16
			}
		));
		// 11×18 grid open at columns 6–12 in the top row and columns 5–11 in the bottom row. The
		// bottom row has 'C' at columns 0–3 and 15–17.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFF,,,,,,,F    ",  //0
				"FFFFFF,,,,,,,FFF  ",  //1
				"FFFFFF,,,,,,,,FFF ",  //2
				"FFFFFF,,,,,,,,,FFF",  //3
				" FFFFFFF,,,,,,,FFF",  //4
				"  FFFFFF,,,,,,,FFF",  //5
				"  FFFF,,,,,,fFFF  ",  //6
				"  FFF,,,,,,,FFF   ",  //7
				"  FFF,,,,,,,FFF   ",  //8
				"  FFF,,,,,,,FFF   ",  //9
				"CCCCF,,,,,,,FFFCCC",  //10
			}
		));
		// 11×18 grid: rows 3–5 reach the right edge, and the bottom opens at columns 5–11.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFF,,,,,,,F    ",  //0
				"FFFFF,,,,,,,,FFF  ",  //1
				"FFFFFF,,,,,,,,FFFF",  //2
				"FFF,,,,,,,,,,,,,,,",  //3
				" FF,,,,,,,,,,,,,,,",  //4
				"  F,,,,,,,,,,,,,,,",  //5
				"  FFFF,,,,,,fFFFFF",  //6
				"  FFF,,,,,,,FFF   ",  //7
				"  FFF,,,,,,,FFF   ",  //8
				"  FFF,,,,,,,FFF   ",  //9
				"    F,,,,,,,FFF   ",  //10
			}
		));
		// 18×26 grid with rows 0–6 open at the top and left over columns 0–12. 'C' runs at columns
		// 15–25 appear in rows 2, 3 and 6, and rows 14–16 reach the right edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				",,,,,,,,,,,,,F            ",  //0
				",,,,,,,,,,,,,FF           ",  //1
				",,,,,,,,,,,,,FFCCCCCCCCCCC",  //2
				",,,,,,,,,,,,,FFCCCCCCCCCCC",  //3
				",,,,,,,,,,,,,FF           ",  //4
				",,,,,,,,,,,,,FF           ",  //5
				",,,,,,,,,,,,,FFCCCCCCCCCCC",  //6
				"FFFFFf,,,,,,,FFF          ",  //7
				"FFFFFFf,,,,,,,FFF         ",  //8
				"FFFFFFFf,,,,,,,FFF        ",  //9
				" FFFFFFF,,,,,,,FFF        ",  //10
				"  FFFFFF,,,,,,,FFF        ",  //11
				"  FFFF,,,,,,fFFF          ",  //12
				"  FFF,,,,,,,FFFFFFFFFFFFFF",  //13
				"  FFF,,,,,,,,,,,,,,,,,,,,,",  //14
				"  FFF,,,,,,,,,,,,,,,,,,,,,",  //15
				"  FFF,,,,,,,,,,,,,,,,,,,,,",  //16
				"    FFFFFFFFFFFFFFFFFFFFFF",  //17
			}
		));
		// 10×26 grid that opens at columns 8–14 in the top row and has 'C' at columns 18–25 in row
		// 0. Rows 6–8 reach the right edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFF,,,,,,,FFFCCCCCCCC",  //0
				" FFFFFFF,,,,,,,FFF        ",  //1
				" FFFFFFF,,,,,,,FFF        ",  //2
				"  FFFFFF,,,,,,,FFF        ",  //3
				"  FFFF,,,,,,fFFF          ",  //4
				"  FFF,,,,,,,FFFFFFFFFFFFFF",  //5
				"  FFF,,,,,,,,,,,,,,,,,,,,,",  //6
				"  FFF,,,,,,,,,,,,,,,,,,,,,",  //7
				"  FFF,,,,,,,,,,,,,,,,,,,,,",  //8
				"    FFFFFFFFFFFFFFFFFFFFFF",  //9
			}
		));
		// 10×26 grid with 'C' at columns 18–25 in rows 1 and 3 and an 'F' pair at columns 11–12 in
		// rows 4–8. Rows 5–8 reach the left edge, and rows 6–8 reach the right edge.
		templates_Open.Add(new RoomTemplate(new string[]{
				"FFFFFFFF,,,,,,,FFF        ",  //0
				" FFFFFFF,,,,,,,FFFCCCCCCCC",  //1
				" FFFFFFF,,,,,,,FFF        ",  //2
				"  FFFFFF,,,,,,,FFFCCCCCCCC",  //3
				"FFFFFF,,,,,FF,,FFF        ",  //4
				",,,,,,,,,,,FF,,FFFFFFFFFFF",  //5
				",,,,,,,,,,,FF,,,,,,,,,,,,,",  //6
				",,,,,,,,,,,FF,,,,,,,,,,,,,",  //7
				",,,,,,,,,,,FF,,,,,,,,,,,,,",  //8
				"FFFFFFFFFFFFFFFFFFFFFFFFFF",  //9
			}
		));
		// The start index is read before any copy is added, so it always points at the last of the
		// 68 inline templates. New entries go to the end of the list, so indexes 0 to 67 never
		// shift while the loop runs.
		int index = templates_Open.Count - 1;
		// Walking downward from that fixed index keeps the loop from reaching the entries it
		// appends. A loop that checked the growing Count would keep going as long as TimesToCopy
		// is positive.
		while (index >= 0) {
			// With TimesToCopy = 2, index 67 is appended at positions 68 and 69, index 66 at 70
			// and 71, and so on down to index 0, giving 204 entries. The appended block is in
			// reverse source order.
			for (int copy = 0; copy < TimesToCopy; copy++) {
				// Each append reads the entry at the current index, one of the 68 originals, never
				// a previously appended entry.
				templates_Open.Add(templates_Open[index]);
			}
			// Once index reaches -1 the while loop ends, after every original has had its extra
			// entries appended.
			index--;
		}
		// The field itself is returned, so callers and later calls to this method share one list
		// instance.
		return templates_Open;
	}
}
