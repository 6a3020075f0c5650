/*
 * Runs the board logic and computer opponent for a four-in-a-row game on a 6-row by 7-column grid
 * of Node cells. Call init first to build the grid and its world positions, and reset before each
 * game to mark every cell empty. After each move, set the cell's ofPlayer and then call
 * UpdatePriorities, which reports a win or a full board. It also refreshes each frontier cell's
 * score for both players. The computer calls decision to pick its cell from those scores, and
 * GetFour returns the winning line of nodes for a placed cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace ZalteVio.FIARN
{
    public class FIAR:MonoBehaviour
    {

        /// <summary>
        /// Controls how decision picks a cell: easy mostly plays at random, medium blocks an
        /// opponent's immediate win, and hard also takes its own wins, attacks or blocks, and
        /// avoids moves that set up the opponent.
        /// </summary>
        public enum difficulty
        {
            easy=1,medium=2,hard=3,
        }
        /// <summary>
        /// Pairs a node with an integer score that starts at zero.
        /// </summary>
        public class posibility
        {
            public int priority;
            public Node node;
            public posibility()
            {

                priority = 0;
            }
        }
        public GameObject leftUpObject;
        /// <summary>
        /// Points to the most recently constructed instance, assigned in the constructor.
        /// </summary>
        public static FIAR X;
        //For AI
        public difficulty diffMode;

        /// <summary>
        /// Tokens placed since the last reset; UpdatePriorities treats 42 as a full board.
        /// </summary>
        public int TokenCount;
        public bool singlePlayer;
        public  Texture player1TokenTexture;
        public Texture player2TokenTexture;
        public Texture player1Character;
        public Texture player2Character;
        public int p1charNumber;
        public int p2charNumber;
        public posibility[] player1posibilities;
        public posibility[] player2posibilities;
        public ArrayList p1posibilities;
        public ArrayList p2posibilities;
        /// <summary>
        /// Empty cells on the play frontier: all of row 0 at the start, then the empty cells around
        /// each placed token. Scores are kept current only for these cells, and decision picks its
        /// candidates from them.
        /// </summary>
        public ArrayList checkList; 
        /// <summary>
        /// Indexed [row, col]. Row 0 is the row decision treats as the bottom, and each later row
        /// sits higher in world y.
        /// </summary>
        public Node[,] stateMatrix;
        public Token[,] tokens;
        public int[] lastPosInColumn;
        public Token lastUsed;
        /// <summary>
        /// True only while reset is running.
        /// </summary>
        public bool isResetting=false;
        /// <summary>
        /// 6 rows by 7 columns gives 42 cells, which is the count UpdatePriorities uses for a full
        /// board.
        /// </summary>
        readonly int totalRows=6;
        readonly int totalCols=7;



        /// <summary>
        /// Unity creates the component, so every new instance replaces the static X.
        /// </summary>
        private FIAR()
        {
            X=this;
        }


        /// <summary>
        /// Builds the cell grid from the anchor's position and its x/y scale, which set the cell
        /// size. Spacing is added between cells; later calls keep the existing grid.
        /// </summary>
        public void init(GameObject leftUpObjectx, float colSpace, float rowSpace)
        {

            Transform temp = leftUpObjectx.transform;
            InitializePositionMatrix(temp.position, temp.localScale.x, temp.localScale.y, colSpace, rowSpace);


        }


        /// <summary>
        /// Needs stateMatrix to exist already, so init must run first. Every cell's ofPlayer
        /// becomes -1, which all the other methods read as empty.
        /// </summary>
        public void reset()
        {
            isResetting = true;
            TokenCount = 0;
            lastPosInColumn = new int[7];
            if (checkList == null)
            {
                checkList = new ArrayList();
            }
            checkList.Clear();
            for (int i = 0; i < totalRows; i++)
            {
                for (int j = 0; j < totalCols; j++)
                {

                    // Row 0 goes back into checkList because its cells are the only legal moves on
                    // an empty board.
                    if (i == 0)
                    {
                        checkList.Add(stateMatrix[i, j]);
                    }
                    stateMatrix[i, j].priorityP1 = stateMatrix[i,j].priorityP2 = 0;
                    stateMatrix[i, j].ofPlayer = -1;
                    if (stateMatrix[i, j].token != null)
                    {
                        // Destroys the token's GameObject before dropping the reference, so no
                        // token from the last game stays in the scene.
                        Destroy(stateMatrix[i, j].token.gameObject);
                    
                        stateMatrix[i, j].token = null;
                    }

                }
            }
            isResetting = false;
        }

        /// <summary>
        /// Returns at once if the grid already exists, so cell positions are fixed by the first
        /// call. Example: with leftUpPos.x = 0, Xscale = 1 and colSpace = 0.2, column 3 sits at x =
        /// 3 × 1.2 = 3.6.
        /// </summary>
        public void InitializePositionMatrix(Vector3 leftUpPos,float Xscale,float Yscale,float colSpace,float rowSpace)
        {
            if (stateMatrix != null)
            {
                return;
            }

            stateMatrix = new Node[totalRows, totalCols];
            tokens = new Token[totalRows,totalCols];
            lastPosInColumn = new int[7];
            checkList = new ArrayList();

            TokenCount = 0;
            stateMatrix[0, 0] = new Node();
            stateMatrix[0,0].pos=leftUpPos;
            // Only row 0 is queued as candidates, since those are the only cells that can be
            // played first.
            checkList.Add(stateMatrix[0,0]);
            //Makin the first row
            for (int i = 1; i < totalCols; i++)
            {
                stateMatrix[0, i] = new Node();
                
                checkList.Add(stateMatrix[0, i]);
                stateMatrix[0, i].pos = new Vector3(leftUpPos.x + (i * (Xscale + colSpace)),
                                            leftUpPos.y,
                                            leftUpPos.z);
                stateMatrix[0, i].col = i;
                stateMatrix[0, i].row = 0;

            }

            //Making the first col
            for (int i = 1; i < totalRows; i++)
            {
                stateMatrix[i, 0] = new Node();
                stateMatrix[i, 0].col = 0;
                stateMatrix[i, 0].row = i;
                stateMatrix[i, 0].pos = new Vector3(leftUpPos.x,
                                            leftUpPos.y + (i * (Yscale+rowSpace)),
                                            leftUpPos.z );

            }

            //Remaining Postions
            for (int i = 1; i < totalRows; i++)
            {
                for (int j = 1; j < totalCols; j++)
                {
                    stateMatrix[i, j] = new Node();
                    stateMatrix[i, j].col = j;
                    stateMatrix[i, j].row = i;
                    // Inner cells take x from their row-0 column and y from their column-0 row, so
                    // they line up with the edges already built.
                    stateMatrix[i, j].pos = new Vector3(stateMatrix[0, j].pos.x, stateMatrix[i, 0].pos.y, leftUpPos.z);
                }
            }
        }


        /// <summary>
        /// Returns null for an empty cell. Otherwise it checks horizontal, vertical and the two
        /// diagonals in that order. It returns the first line holding at least three same-player
        /// neighbours, with n added at the end, so the array holds 4 to 7 nodes.
        /// </summary>
        public Node[] GetFour(Node n)
        {
            if (n.ofPlayer == -1)
            {
                return null;
            }
            //Horizontal
            ArrayList al = new ArrayList();
            ArrayList al2 = new ArrayList();
            ArrayList al3 = new ArrayList();
            ArrayList al4 = new ArrayList();
            int row = n.row, col = n.col;

                int right = col + 1;
                int left = col - 1;

                int down = row + 1;
                int up = row - 1;
                int turn = n.ofPlayer;


            // Each pass grows the run one step left and one step right. A side stops moving once
            // it meets a cell that doesn't match, so only touching cells count, up to three per
            // side. Example: player 1 at columns 1, 2 and 4 with n at column 3 gives al = [c2, c4,
            // c1], count 3, and returns 4 nodes.
            for (int i = 0; i < 3; i++)
            {
                if (left >= 0 && stateMatrix[row, left].ofPlayer == turn)
                {
                    al.Add(stateMatrix[row, left]);
                    left--;

                }
                if (right < totalCols && turn > 0 && stateMatrix[row, right].ofPlayer == turn)
                {
                    al.Add(stateMatrix[row, right]);
                    right++;

                }

            }
            if (al.Count >= 3)
            {

                al.Add(n);
                return (al.ToArray(typeof(Node)) as Node[]);
            }
            //Vertical

             right = col + 1;
             left = col - 1;

             down = row + 1;
             up = row - 1;

            // Looks only at lower-index rows under n; the loop stops at row 0.
            for (int i = 0; i < 3; i++)
            {
                if (up < 0)
                {
                    break;
                }
                if (stateMatrix[up, col].ofPlayer == turn)
                {
                    al2.Add(stateMatrix[up, col]);
                    up--;
                }

            }


            if (al2.Count >= 3)
            {
                al2.Add(n);
                return (al2.ToArray(typeof(Node)) as Node[]);
            }
            //45 Right

             right = col + 1;
             left = col - 1;

             down = row + 1;
             up = row - 1;
            // Walks the diagonal through (row-1, col-1) and (row+1, col+1), where row and column
            // change together.
            for (int i = 0; i < 3; i++)
            {
                if (left >= 0 && up >= 0 && stateMatrix[up, left].ofPlayer == turn)
                {
                    al3.Add(stateMatrix[up, left]);
                    left--;
                    up--;
                }
                if (right < totalCols && down < totalRows && stateMatrix[down, right].ofPlayer == turn)
                {
                    al3.Add(stateMatrix[down, right]);
                    right++;
                    down++;
                }
            }
            if (al3.Count >= 3)
            {
                al3.Add(n);
                return (al3.ToArray(typeof(Node)) as Node[]);
            }
            //45 Left
             right = col + 1;
             left = col - 1;

             down = row + 1;
             up = row - 1;
            // Walks the other diagonal, through (row-1, col+1) and (row+1, col-1).
            for (int i = 0; i < 3; i++)
            {
                if (right < totalCols && up >= 0 && stateMatrix[up, right].ofPlayer == turn)
                {
                    al4.Add(stateMatrix[up, right]);
                    right++;
                    up--;
                }
                if (left >= 0 && down < totalRows && stateMatrix[down, left].ofPlayer == turn)
                {
                    al4.Add(stateMatrix[down, left]);
                    left--;
                    down++;
                }
            }
            if (al4.Count >= 3)
            {
                al4.Add(n);
                return (al4.ToArray(typeof(Node)) as Node[]);
            }
            return null;
        }
        /// <summary>
        /// Scores come from the latest UpdatePriorities call. For player 1 the "P1" lists and max1
        /// mean its own scores and the "P2" ones the opponent's; for player 2 they are swapped.
        /// Needs at least one legal candidate, since every return indexes into a non-empty array.
        /// </summary>
        public Node decision(int player)
        {
            Node[] best;
            ArrayList alstP1Best=new ArrayList();
            ArrayList alstP2Best = new ArrayList();
            ArrayList al = new ArrayList();
            Node n;
            for (int i = 0; i < checkList.Count; i++)
            {
                n = checkList[i] as Node;
                // A frontier cell is legal only on row 0 or directly on top of a filled cell. The
                // lowest empty cell of every column that isn't full is always in checkList, so al
                // holds every legal move.
                if (n.row == 0 ||
                    (n.row - 1 >= 0 && stateMatrix[n.row - 1, n.col].ofPlayer != -1))
                    al.Add(n);
            }

            // On hard, a cell is dropped if playing it would let the opponent win in the cell
            // directly above, unless the cell wins for this player itself; one candidate always stays.
            if (al.Count > 1&&diffMode==difficulty.hard)
            {

            
                // Walks backwards so Remove doesn't shift the entries still to be visited, and
                // stops once one candidate is left.
                for (int i = al.Count - 1; i >= 0 && al.Count > 1; i--)
                {
                    n =(al[i]) as Node;
                    if (player == 1)
                    {

                        if (stateMatrix[n.row, n.col].priorityP1 != 2 && n.row + 1 < totalRows && stateMatrix[n.row + 1, n.col].priorityP2 == 2)

                        {
                            al.Remove(n);
                            UnityEngine.Debug.Log("Should Not put at:"+n.ToString());
                        }
                    }
                    else
                    {
                        if (stateMatrix[n.row, n.col].priorityP2 != 2 && n.row + 1 < totalRows && stateMatrix[n.row + 1, n.col].priorityP1 == 2)
                        {
                            al.Remove(n);
                            UnityEngine.Debug.Log("Should Not put at:" + n.ToString());
                        }
                    }

                }


            }
            best=(al.ToArray(typeof(Node)) as Node[]);
            // Scores are 0, 1 or 2, so -1 lets the first candidate always set the maximum. Value 2
            // means the cell would complete four in a row.
            int max1 = -1;
            int max2 = -1;
            for (int i = 0; i < best.Length; i++)
            {
                if (player == 1)
                {


                    if (best[i].priorityP1 > max1)
                    {
                        max1 = best[i].priorityP1;
                        alstP1Best.Clear();
                        alstP1Best.Add(best[i]);
                    }
                    else if (best[i].priorityP1 == max1)
                    {
                        alstP1Best.Add(best[i]);


                    }




                }
                else
                {

                    if (best[i].priorityP2 > max1)
                    {
                        max1 = best[i].priorityP2;
                        alstP1Best.Clear();
                        alstP1Best.Add(best[i]);
                    }
                    else if (best[i].priorityP2 == max1)
                    {
                        alstP1Best.Add(best[i]);


                    }

                }
            }
            // Medium and hard take any cell that wins at once, picked at random among ties.
            if (max1 == 2&&diffMode!=difficulty.easy)
            {
                UnityEngine.Debug.Log("Clever one");
                Node[] tempPossibles = (alstP1Best.ToArray(typeof(Node)) as Node[]);

                return tempPossibles[UnityEngine.Random.Range(0, tempPossibles.Length)];
            }


            
            // Same scan over the opponent's scores, collecting the cells where the opponent is
            // most dangerous.
            for (int i = 0; i < best.Length; i++)
            {
                if (player == 1)
                {


                    if (best[i].priorityP2 > max2)
                    {
                        max2 = best[i].priorityP2;
                        alstP2Best.Clear();
                        alstP2Best.Add(best[i]);
                    }
                    else if (best[i].priorityP2 == max2)
                    {
                        alstP2Best.Add(best[i]);


                    }




                }
                else
                {

                    if (best[i].priorityP1 > max2)
                    {
                        max2 = best[i].priorityP1;
                        alstP2Best.Clear();
                        alstP2Best.Add(best[i]);
                    }
                    else if (best[i].priorityP1 == max2)
                    {
                        alstP2Best.Add(best[i]);


                    }

                }
            }
          

            

            if (diffMode == difficulty.easy)
            {


                if (max2 == 2&&Random.Range(0,3)==3)
                {
                    
                    Node[] tempPossibles = (alstP2Best.ToArray(typeof(Node)) as Node[]);

                    return tempPossibles[Random.Range(0, tempPossibles.Length)];
                }
                else
                    return best[Random.Range(0, best.Length)];

            }
            else if (diffMode == difficulty.medium)
            {
                // Blocks a cell where the opponent would complete four; otherwise picks any legal
                // cell.
                if (max2 == 2)
                {

                    Node[] tempPossibles = (alstP2Best.ToArray(typeof(Node)) as Node[]);

                    return tempPossibles[Random.Range(0, tempPossibles.Length)];

                }
                else
                {

                    return best[Random.Range(0, best.Length)];
                }
            }
            else if (diffMode == difficulty.hard)
            {
                
                // Own score already stays below 2 here. A tie goes to attack: own 1 against
                // opponent 1 plays its own cell, while own 0 against opponent 1 blocks.
                if (max1 >= max2)
                {
                    Node[] tempPossibles = (alstP1Best.ToArray(typeof(Node)) as Node[]);

                    return tempPossibles[Random.Range(0, tempPossibles.Length)];
                }
                else
                {

                    Node[] tempPossibles = (alstP2Best.ToArray(typeof(Node)) as Node[]);

                    return tempPossibles[Random.Range(0, tempPossibles.Length)];

                    
                }
            }

            // Reached only when diffMode holds a value outside the three named ones.
            return best[Random.Range(0, best.Length)];
        }
    


        /// <summary>
        /// Expects the token's cell already to carry its ofPlayer. Returns 1 or 2 for a winner, 3
        /// for a full board, and otherwise 0 after moving the frontier and rescoring it.
        /// </summary>
        public int UpdatePriorities(int row,int col)
        {

            TokenCount++;

        

            checkList.Remove(stateMatrix[row,col]);
            
            // The win test reads the score the cell had before the move: a 2 for the player who
            // just filled it means it completed four.
            if (stateMatrix[row, col].priorityP1 == 2 && stateMatrix[row,col].ofPlayer == 1)
            {
                Debug.Log("WINNER IS PLAYER 1");
              return  1;

            }
            else if (stateMatrix[row, col].priorityP2 == 2 && stateMatrix[row, col].ofPlayer == 2)
            {


                Debug.Log("WINNER IS PLAYER 2");
                return 2;



            }else if (TokenCount == 42)
            {
                // 42 is 6 × 7, so every cell is filled.
                Debug.Log("Board Full");
                Debug.Log("No one wins");

                return 3;
            }

            // The filled cell leaves the frontier, so its scores no longer take part in decision.
            stateMatrix[row, col].priorityP1 = 0;
            stateMatrix[row, col].priorityP2 = 0;

            // Adds the empty cells above, beside, and diagonally above the new token. Cells below
            // are always filled already, and the Contains check keeps out duplicates.
            if (row + 1 < totalRows && !checkList.Contains(stateMatrix[row + 1, col]) && stateMatrix[row + 1, col].ofPlayer <0)
            {
                checkList.Add(stateMatrix[row + 1, col]);
            }
            if (col + 1 < totalCols && !checkList.Contains(stateMatrix[row, col + 1]) && stateMatrix[row, col + 1].ofPlayer <0)
            {
                checkList.Add(stateMatrix[row, col + 1]);
            }


            if (col - 1 >= 0 && !checkList.Contains(stateMatrix[row, col - 1]) && stateMatrix[row, col - 1].ofPlayer <0)
            {
                checkList.Add(stateMatrix[row, col - 1]);

            }

            if (row + 1 < totalRows && col + 1 < totalCols && !checkList.Contains(stateMatrix[row + 1, col + 1]) && stateMatrix[row + 1, col + 1].ofPlayer <0)
            {
                checkList.Add(stateMatrix[row + 1, col + 1]);
            }
            if (row + 1 < totalRows && col - 1 >= 0 && !checkList.Contains(stateMatrix[row + 1, col - 1]) && stateMatrix[row + 1, col - 1].ofPlayer <0)
            {
                checkList.Add(stateMatrix[row + 1, col - 1]);
            }



            int p1=-1,p2=-1,ofPlayer;
            Node nodeAtCheckList;
            // Rescores every frontier cell in all four directions. A score only ever rises: since
            // tokens are never removed, a run next to an empty cell can only grow, so keeping the
            // maximum is enough.
            for (int i = 0; i < checkList.Count; i++)
            {
                nodeAtCheckList = checkList[i] as Node;


                //H

                getHPriority(nodeAtCheckList.row, nodeAtCheckList.col, out p1, out p2);


                if (nodeAtCheckList.priorityP1 < p1)
                {
                    nodeAtCheckList.priorityP1 = p1;
                }
                if (nodeAtCheckList.priorityP2 < p2)
                {
                    nodeAtCheckList.priorityP2 = p2;
                }

                //Mid Col
                getVPriority(nodeAtCheckList.row, nodeAtCheckList.col, out ofPlayer,out p1);
                // Only a stack owned by player 1 or 2 raises a score; the 3 and -1 results from
                // getVPriority are skipped.
                if (ofPlayer == 1)
                {
                    if (nodeAtCheckList.priorityP1 < p1)
                    {
                        nodeAtCheckList.priorityP1 = p1;
                    }

                }
                else if (ofPlayer == 2)
                {
                    if (nodeAtCheckList.priorityP2 < p1)
                    {
                        nodeAtCheckList.priorityP2 = p1;
                    }

                }

                //45
                getPriorityAt45(nodeAtCheckList.row, nodeAtCheckList.col, out p1, out p2);

                if (nodeAtCheckList.priorityP1 < p1)
                {
                    nodeAtCheckList.priorityP1 = p1;
                }
                if (nodeAtCheckList.priorityP2 < p2)
                {
                    nodeAtCheckList.priorityP2 = p2;
                }

                //135
                getPriorityAt135(nodeAtCheckList.row, nodeAtCheckList.col, out p1, out p2);

                if (nodeAtCheckList.priorityP1 < p1)
                {
                    nodeAtCheckList.priorityP1 = p1;
                }
                if (nodeAtCheckList.priorityP2 < p2)
                {
                    nodeAtCheckList.priorityP2 = p2;
                }

                
            }
            return 0;
        }

        /// <summary>
        /// Counts the run of touching tokens to the left, owned by the left neighbour's player, and
        /// to the right, owned by the right neighbour's player. When both belong to one player the
        /// two runs add up. Example: player 1 at columns 0, 1 and 3 gives column 2 a count of 2 + 1
        /// = 3, so player1 = 2.
        /// </summary>
        private void getHPriority(int row,int col,out int player1,out int player2)
        {
            int right = col + 1;
            int left = col - 1;
            int highp1 = 0, highp2 = 0;
            int curOFPl1,curOFPl2;
        

            if (left >= 0)
            {
                curOFPl1 = stateMatrix[row, left].ofPlayer;
            }else
            {
                curOFPl1 = -1;
            }
            if (right < totalCols)
            {
                curOFPl2 = stateMatrix[row, right].ofPlayer;
            }else
            {
                curOFPl2 = -1;
            }
            for (int i = 0; i < 3; i++)
            {

                if (left >= 0 && curOFPl1>0 && stateMatrix[row, left].ofPlayer == curOFPl1)
                {
                    if (curOFPl1 == 1)
                        highp1++;
                    else highp2++;
                    left--;

                }
                if (right < totalCols && curOFPl2>0 && stateMatrix[row,right].ofPlayer==curOFPl2)
                {
                    if (curOFPl2 == 1)
                                highp1++;
                            else highp2 ++;
                    right++;
                    
                }


            }
            // Maps run length to a score: 0 or 1 token gives 0, 2 gives 1, and 3 or more gives 2,
            // which is a winning cell.
            player1 = (highp1 <= 1 ? 0 : highp1 == 2 ? 1 : highp1 >= 3 ? 2 : -1);
            player2 = (highp2 <= 1 ? 0 : highp2 == 2 ? 1 : highp2 >= 3 ? 2 : -1);
        }
        /// <summary>
        /// Looks only below the cell, since cells above an empty one are also empty. It reports who
        /// owns the cell directly below and how long that player's stack is, up to three.
        /// </summary>
        private void getVPriority(int row, int col, out int ofPlayer, out int priority)
        {
            // Row 0 has nothing beneath it, and the caller ignores the value 3.
            if (row == 0)
            {
                ofPlayer = 3;
                priority = 0;
                return;

            }
            int up = row - 1;
           
            int high = 0;
            ofPlayer = stateMatrix[row - 1, col].ofPlayer;
            if (ofPlayer == -1)
            {
                ofPlayer = -1;
                priority = 0;
                return;
            }
            for (int i = 0; i < 3; i++)
            {

                if (up < 0)
                {
                    break;
                }
                if (stateMatrix[up, col].ofPlayer == ofPlayer)
                {
                    
                        high++;
                    up--;
                }

            }


            priority = (high <= 1 ? 0 : high == 2 ? 1 : high >= 3 ? 2 : -1);
        }

        /// <summary>
        /// Same counting as getHPriority along the diagonal through (row-1, col-1) and (row+1,
        /// col+1). Each side's run is credited to the owner of its nearest cell.
        /// </summary>
        public void getPriorityAt45(int row,int col,out int player1,out int player2)
        {
            int up = row - 1;
            int left = col - 1;

            int down=row+1;
            int right=col+1;
            int highp1 = 0, highp2 = 0;
            int curOFPl1 , curOFPl2 ;


            if (left >= 0 && up>=0)
            {
                curOFPl1 = stateMatrix[up, left].ofPlayer;
            }
            else
            {
                curOFPl1 = -1;
            }
            if (right < totalCols &&down<totalRows)
            {
                curOFPl2 = stateMatrix[down, right].ofPlayer;
            }
            else
            {
                curOFPl2 = -1;
            }
            for (int i = 0; i < 3; i++)
            {
                if (left >= 0 && up >= 0 && curOFPl1 > 0 && stateMatrix[up, left].ofPlayer == curOFPl1)
                {

                    if (curOFPl1 == 1)
                        highp1++;
                    else highp2++;
                    left--;
                    up--;

                }
                if (right < totalCols && down < totalRows && curOFPl2 > 0 && stateMatrix[down, right].ofPlayer == curOFPl2)
                {
                    if (curOFPl2 == 1)
                        highp1++;
                    else highp2++;
                    right++;
                    down++;
                }

            }


            player1 = (highp1 <= 1 ? 0 : highp1 == 2 ? 1 : highp1 >= 3 ? 2 : -1);
            player2 = (highp2 <= 1 ? 0 : highp2 == 2 ? 1 : highp2 >= 3 ? 2 : -1);
            
        }
        /// <summary>
        /// Same counting along the diagonal through (row+1, col-1) and (row-1, col+1), so together
        /// with getPriorityAt45 both diagonals are covered.
        /// </summary>
        public void getPriorityAt135(int row, int col, out int player1, out int player2)
        {
            int up = row - 1;
            int left = col - 1;

            int down = row + 1;
            int right = col + 1;
            int highp1 = 0, highp2 = 0;
            int curOFPl1, curOFPl2;


            if (left >= 0 && down<totalRows)
            {
                curOFPl1 = stateMatrix[down, left].ofPlayer;
            }
            else
            {
                curOFPl1 = -1;
            }
            if (right < totalCols  && up>=0)
            {
                curOFPl2 = stateMatrix[up, right].ofPlayer;
            }
            else
            {
                curOFPl2 = -1;
            }
            for (int i = 0; i < 3; i++)
            {

                if (left >= 0 && down<totalRows && curOFPl1 > 0 && stateMatrix[down, left].ofPlayer == curOFPl1)
                {
                    if (curOFPl1 == 1)
                        highp1++;
                    else highp2++;
                    left--;
                    down++;
                }
                if (right < totalCols && up>=0 && curOFPl2 > 0 && stateMatrix[up, right].ofPlayer == curOFPl2)
                {
                    if (curOFPl2 == 1)
                        highp1++;
                    else highp2++;
                    right++;
                    up--;

                }

            }


            player1 = (highp1 <= 1 ? 0 : highp1 == 2 ? 1 : highp1 >= 3 ? 2 : -1);
            player2 = (highp2 <= 1 ? 0 : highp2 == 2 ? 1 : highp2 >= 3 ? 2 : -1);

        }
    }
}
