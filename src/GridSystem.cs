/*
 * Builds a width × height grid of soil tiles centred on a shifted origin and answers lookups into
 * it. GenerateGrid must run before GetSoilTile or GetRandomNeighbors, because until then the grid
 * array is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridSystem : MonoBehaviour
{
    public int width = 6;
    public int height = 5;
    public float shiftY = -7;
    public float shiftX = -5;
    public float cellSize = 1f;
    public SoilTile tilePrefab;
    public SoilTile[,] grid;
  
    void Start()
    {
     
    }

   
    public void GenerateGrid()
    {
        grid = new SoilTile[width, height];

        // Centres the grid, then shifts it. With width 6, height 5 and cell size 1, x runs from
        // -2.5 to 2.5 and y from -2 to 2. With shifts of -5 and -7, that becomes x from -7.5 to
        // -2.5 and y from -9 to -5.
        float offsetX = -(width - 1) * cellSize / 2f;
        float offsetY = -(height - 1) * cellSize / 2f;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Vector3 pos = new Vector3(
                    offsetX + x * cellSize + shiftX,
                    offsetY + y * cellSize + shiftY,
                    0
                );

                SoilTile tile = Instantiate(tilePrefab, pos, Quaternion.identity, transform);
                grid[x, y] = tile;

                tile.x = x;
                tile.y = y;

                tile.Initialize();
            }
        }
    }
    /// <summary>
    /// Indexes without a bounds check, so a position outside the grid throws
    /// IndexOutOfRangeException.
    /// </summary>
    public SoilTile GetSoilTile(Vector2Int pos) {
        return grid[pos.x, pos.y];
    }
    /// <summary>
    /// Collects the up to four edge-adjacent tiles, drops those without a planted plant, and
    /// returns one of the rest at random. The result has one element, or none if no neighbour has a
    /// plant.
    /// </summary>
    public List<SoilTile> GetRandomNeighbors(int x, int y)
    {
        List<SoilTile> neighbors = new List<SoilTile>();
        int width = grid.GetLength(0);
        int height = grid.GetLength(1);

        if (x > 0) neighbors.Add(grid[x - 1, y]); 
        if (x < width - 1) neighbors.Add(grid[x + 1, y]); 
        if (y > 0) neighbors.Add(grid[x, y - 1]); 
        if (y < height - 1) neighbors.Add(grid[x, y + 1]); 

        List<SoilTile> neighborsR = new List<SoilTile>();
        for (int i = neighbors.Count - 1; i >= 0; i--) 
        {
            if (neighbors[i].plantedPlant == null)
            {
                neighbors.Remove(neighbors[i]);
            }
        }
        while (neighborsR.Count < 1 && neighbors.Count > 0) 
        {
            var item = UnityEngine.Random.Range(0, neighbors.Count);
            neighborsR.Add(neighbors[item]);
            neighbors.RemoveAt(item);
        }

        return neighborsR;
    }

    
    
}
