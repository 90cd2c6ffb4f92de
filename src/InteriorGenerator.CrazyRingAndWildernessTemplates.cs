/*
 * Builds three fixed sets of room templates, each drawn as rows of characters, and returns them as
 * lists. Each method clears its own list field, appends its hand-drawn grids, then appends extra
 * entries so every grid appears 1 + TimesToCopy times. The list returned is the field itself, so a
 * later call to the same method clears and refills a list a caller may still hold. The three
 * methods share no state with one another, so they can be called in any order.
 */
using System;
using System.Collections.Generic;

public partial class InteriorGenerator
{
    #region templates

    /// <summary>
    /// Returns the six grids in this method, each repeated TimesToCopy extra times, in the
    /// templates_Crazy field.
    /// </summary>
    List<RoomTemplate> GetCrazyTemplates(int TimesToCopy = 0)
    {
        // Clearing first means repeated calls rebuild the same six grids instead of piling new
        // entries onto the previous result.
        if (templates_Crazy.Count > 0)
            templates_Crazy.Clear();

        // Each string is one row of the grid, and all rows in this grid have the same length. Only
        // 'N' and ',' are used in this method, and grids of different sizes sit side by side in
        // one list.
        templates_Crazy.Add(new RoomTemplate(new String[]{
            "NN,,NNNNNNNNNNNN", //top left
            "N,,,,NNNNNNNNNNN",
            "NN,,,,NNNNNNNNNN",
            "NNN,,,,NNNNNNNNN",
            "NNNN,,,,NNNNNNNN",
            "NNNNN,,,,NNNNNNN",
            "NNNNNN,,,,NNNNNN",
            "NNNNNNN,,,,NNNNN",
            "NNNNNNNN,,,,NNNN",
            "NNNNNNNNN,,,NNNN",
            "NNNNNNNNNN,,NNNN",
        }));
        templates_Crazy.Add(new RoomTemplate(new String[]{ 
	        ",,,,,NNNNNNNNNNNNNNNNNN", //bottom right.....
            "NNNN,NNNNNNNNNNNNNNNNNN", //bottom right.....
            "NN,,,,NNNNNNNNNNNNNNNNN",
            "NNN,,,,NNNNNNNNNNNNNNNN",
            "NNNN,,,,NNNNNNNNNNNNNNN",
            "NNNNN,,,,NNNNNNNNNNNNNN",
            "NNNNNN,,,,NNNNNNNNNNNNN",
            "NNNNNNN,,,,NNNNNNNNNNNN",
            "NNNNNNNN,,,,NNNNNNNNNNN",
            "NNNNNNNNN,,,,NNNNNNNNNN",
            "NNNNNNNNNN,,,,NNNNNNNNN",
            "NNNNNNNNNNN,,,,NNNNNNNN",
            "NNNNNNNNNNNN,,,,NNNNNNN",
            "NNNNNNNNNNNNN,,,,NNNNNN",
            "NNNNNNNNNNNNNN,,,,NNNNN",
            "NNNNNNNNNNNNNNN,,,,NNNN",
            "NNNNNNNNNNNNNNNN,,,NNNN",
            "NNNNNNNNNNNNNNNNN,,,,,N",
            "NNNNNNNNNNNNNNNNNNNNN,N",
        }));
        templates_Crazy.Add(new RoomTemplate(new String[]{ 
            ",,,,,NNNNNNNNNNNN", //top left
            ",,,,,NNNNNNNNNNNN", //top left
            ",,,,,NNNNNN,,,,,,", //top left
            ",,,,,NNNNNN,,,,,,", //top left
            ",,,,,NNNN,,,,,,,,", //top left
            "NNNN,,,,,,NNNNNNN",
            "NNNNNN,,,,NNNNNNN",
            "NNNNNN,,,,NNNNNNN",
            "NNNNNN,,,,NNNNNNN",
            "NNNNNN,,,,NNNNNNN",
        }));
        templates_Crazy.Add(new RoomTemplate(new String[]{ 
            ",,,,NNNNN,,,,NNNN",
            ",,,,NNNNN,,,,NNNN",
            ",,,,,NNN,,,,,,NNN",
            "NNN,,,,,,,NN,,,,,",
            "NNNN,,,,NNNNN,,,,",
            "NNN,,,,,NNNNN,,,,",
            ",,,,,NNNNNNN,,,,,",
            ",,,,NNNNN,,,,,NNN",
            ",,,,NNNNN,,,,NNNN",
            ",,,,NNNNN,,,,NNNN",
            "NNNNNNNNN,,,,NNNN",
        }));
        templates_Crazy.Add(new RoomTemplate(new String[]{ 
            ",,,,NNNNN,,,,NNNN",
            ",,,,NNNNN,,,,NNNN",
            ",,,,NNNNN,,,,NNNN",
            "NNN,,,,,,,NN,,,,,",
            "NNNNN,,,NNNNNN,,,",
            "NNN,,,,,NNNNNN,,,",
            ",,,,NNNNNNNN,,,,,",
            ",,,,NNNNN,,,,NNNN",
            ",,,,NNNNN,,,,NNNN",
            ",,,,NNNNN,,,,NNNN",
            "NNNNNNNNN,,,,NNNN",
        }));
        templates_Crazy.Add(new RoomTemplate(new String[]{ 
	        ",,,,NNNNNNNNNNNNNNNNNNN", //top right.....
            "N,,,,NNNNNNNNNNNNNNNNNN", //top right.....
            "NN,,,,NNNNNNNNNNNNNNNNN",
            "NNN,,,,NNNNNNNNNNNNNNNN",
            "NNNN,,,,NNNNNNNNNNNNNNN",
            "NNNNN,,,,NNNNNNNNNNNNNN",
            "NNNNNN,,,,NNNNNNNNNNNNN",
            "NNNNNNN,,,,NNNNNNNNNNNN",
            "NNNNNNNN,,,NNNNNNNNNNNN",
            "NNNNNNNNN,,,,NNNNNNNNNN",
            "NNNNNNNNNNNN,NNNNNNNNNN",
            "NNNNNNNNN,,,,NNNNNNNNNN",
            "NNNNNNNN,,,NNNNNNNNNNNN",
            "NNNNNNN,,,,NNNNNNNNNNNN",
            "NNNNNN,,,,NNNNNNNNNNNNN",
            "NNNNN,,,,NNNNNNNNNNNNNN",
            "NNNN,,,,NNNNNNNNNNNNNNN",
            "NNN,,,,NNNNNNNNNNNNNNNN",
            "NN,,,,NNNNNNNNNNNNNNNNN",
            "N,,,,NNNNNNNNNNNNNNNNNN",
            ",,,,NNNNNNNNNNNNNNNNNNN",
        }));

        // Counting down from the last original index means the loop visits only the grids added
        // above, because entries appended here land beyond index i. For example, with 6 grids and
        // TimesToCopy = 2 the list ends with 18 entries: the originals, then grid 5 twice, grid 4
        // twice, and so on down to grid 0. A TimesToCopy of 0 or less adds nothing.
        for (int i = templates_Crazy.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < TimesToCopy; j++)
            {
                // The appended entry is the same element read from index i, not a newly built
                // RoomTemplate.
                templates_Crazy.Add(templates_Crazy[i]);
            }
        }

        // Callers get the field, not a copy, so changes they make to the list show up in
        // templates_Crazy.
        return templates_Crazy;
    }

    /// <summary>
    /// Same clear, fill and repeat sequence as GetCrazyTemplates, applied to four grids in
    /// templates_Rings.
    /// </summary>
    List<RoomTemplate> GetRingTemplates(int TimesToCopy = 0)
    {
        if (templates_Rings.Count > 0)
            templates_Rings.Clear();

        // These grids mostly surround a block of 'N' with a border of ','. A few stray 'N' cells,
        // as in this first grid, break that border.
        templates_Rings.Add(new RoomTemplate(new String[]{
            ",,,,,,,,,,,,,,,,", //top left
            ",,,,,,,,,,,,,,,,",
            ",,,N,,,,,,,,,,,,",
            ",,,NNNNNNNNNN,,,",
            ",,,NNNNNNNNNN,,,",
            ",,,NNNNNNNNNN,,,",
            ",,,NNNNNNNNNN,,,",
            "N,,NNNNNNNNNN,,,",
            ",,,NNNNNNNNNN,,N",
            ",,,,,,,,,N,,,,,,",
            ",,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,",
        }));
        templates_Rings.Add(new RoomTemplate(new String[]{
            ",,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNN,,",
            ",,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,",
        }));
        templates_Rings.Add(new RoomTemplate(new String[]{
            ",,,,,,,,,,,,,,,,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            "N,NNNNNNNNNNNNN,",
            ",,,,,,,,,,,,,,,,",
        }));
        templates_Rings.Add(new RoomTemplate(new String[]{
            ",,,,,,,,,,,,,,,,,,,,,,,", //top right
            ",,,,,,,,,,,,,,,,,,,,,,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,NNNNNNNNNNNNNNNNNNN,,",
            ",,,,,,,,,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,,,,,,,,",
        }));

        // With TimesToCopy = 2 the four grids become 12 entries: the originals, then grid 3 twice,
        // grid 2 twice, grid 1 twice and grid 0 twice.
        for (int i = templates_Rings.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < TimesToCopy; j++)
            {
                templates_Rings.Add(templates_Rings[i]);
            }
        }

        // Returns the field itself, so the next call clears this same list.
        return templates_Rings;
    }

    /// <summary>
    /// Same clear, fill and repeat sequence as the two methods above, applied to six grids in
    /// templates_Wilderness.
    /// </summary>
    List<RoomTemplate> GetWildernessTemplates(int TimesToCopy = 0)
    {
        if (templates_Wilderness.Count > 0)
            templates_Wilderness.Clear();

        // These grids use 'L' and 'F' in addition to 'N'. Each one puts 'F' cells inside a ring of
        // 'L' cells near the upper left of an otherwise 'N' grid.
        templates_Wilderness.Add(new RoomTemplate(new String[]{ //hausruine oben links
            "NNNNNNNNN",
            "NNNLNNNNN",
            "NNLFLNNNN",
            "NNNLNNNNN",
            "NNNNNNNNN",
            "NNNNNNNNN",
        }));
        templates_Wilderness.Add(new RoomTemplate(new String[]{ //hausruine oben links
            "NNNNNNNNN",
            "NNLLLNNNN",
            "NNLFLNNNN",
            "NNLLLNNNN",
            "NNNNNNNNN",
            "NNNNNNNNN",
        }));
        templates_Wilderness.Add(new RoomTemplate(new String[]{ //hausruine oben links
            "NNNNNNNNN",
            "NNNLLNNNN",
            "NNLFFLNNN",
            "NNLFFLNNN",
            "NNNLLNNNN",
            "NNNNNNNNN",
        }));
        templates_Wilderness.Add(new RoomTemplate(new String[]{ //hausruine oben links
            "NNNNNNNNN",
            "NNLLLLNNN",
            "NNLFFLNNN",
            "NNLFFLNNN",
            "NNLLLLNNN",
            "NNNNNNNNN",
        }));
        // This grid and the one after it have seven rows, while the first four have six. Anything
        // that reads these templates must accept differing heights within one list.
        templates_Wilderness.Add(new RoomTemplate(new String[]{ //hausruine oben links
            "NNNNNNNNN",
            "NNNLLNNNN",
            "NNLFFLNNN",
            "NNLFFLNNN",
            "NNLFFLNNN",
            "NNLFFLNNN",
            "NNNLLNNNN",
        }));
        templates_Wilderness.Add(new RoomTemplate(new String[]{ //hausruine oben links
            "NNNNNNNNN",
            "NNNLNNNNN",
            "NNLFLNNNN",
            "NNLFLNNNN",
            "NNLFLNNNN",
            "NNLFLNNNN",
            "NNNLNNNNN",
        }));


        // Copies are appended in reverse order of the originals. Every grid ends up with the same
        // number of entries, so no grid is favoured by count.
        for (int i = templates_Wilderness.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < TimesToCopy; j++)
            {
                templates_Wilderness.Add(templates_Wilderness[i]);
            }
        }

        // Returns the field itself, not a copy.
        return templates_Wilderness;
    }
    #endregion
}
