/*
 * Answers rectangle queries from an RBush R-tree of bounding-box users. Queries only see objects
 * that were passed to Add and not yet to Remove.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Collections;
using RBush;
using UnityEngine;

namespace Gameplay.ObjectFinder
{
    public class RTreeObjectsFinder<T> : IObjectFinder<T> where T : IBoundingBoxUser
    {
        private readonly RTree<T> _rTree;

        public RTreeObjectsFinder()
        {
            _rTree = new RTree<T>();
        }
        
        /// <summary>
        /// Uses the given tree directly, so inserts and deletes made by other holders of it show up
        /// in these queries.
        /// </summary>
        public RTreeObjectsFinder(RTree<T> rTree)
        {
            _rTree = rTree;
        }

        public void Add(T obj)
        {
            _rTree.Insert(obj);
        }

        public void Remove(T obj)
        {
            _rTree.Delete(obj);
        }

        public IEnumerable<T> GetObjectsIn(Rect rect)
        {
            // The rect is a by-value parameter, so passing it by ref affects only this method's
            // copy.
            return _rTree.Search(ref rect);
        }
    }
}
